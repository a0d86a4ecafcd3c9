// Stand-in for Homebrew.FoldoutAttribute (Homebrew's Foldout inspector package): groups fields in the inspector; no effect here.
using System;

namespace Homebrew
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class FoldoutAttribute : Attribute
    {
        public readonly string name;
        public readonly bool foldEverything;

        public FoldoutAttribute(string name, bool foldEverything = false)
        {
            this.name = name;
            this.foldEverything = foldEverything;
        }
    }
}
