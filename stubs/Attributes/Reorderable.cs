// Stand-in for UnityToolbag.ReorderableAttribute (UnityToolbag): draws a list as a reorderable list in the inspector; no effect here.
using System;

namespace UnityToolbag
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ReorderableAttribute : Attribute
    {
    }
}
