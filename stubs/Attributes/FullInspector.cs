// Stand-in for the FullInspector package (inspector attributes): src imports the namespace but uses none of its types.
// A namespace only exists in a referenced assembly through a type, so one empty attribute keeps `using FullInspector;` valid.
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true)]
    public class InspectorCommentAttribute : Attribute
    {
    }
}
