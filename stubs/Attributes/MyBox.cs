// Stand-in for the MyBox package (inspector attributes): src imports the namespace but uses none of its types.
// A namespace only exists in a referenced assembly through a type, so one empty attribute keeps `using MyBox;` valid.
using System;

namespace MyBox
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SeparatorAttribute : Attribute
    {
        public SeparatorAttribute()
        {
        }
    }
}
