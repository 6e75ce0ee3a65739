// Stand-in for the Advanced Inspector plug-in's AdvancedInspectorAttribute: an editor-only marker with no runtime behaviour.
using System;

namespace Inspector
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class AdvancedInspectorAttribute : Attribute
    {
    }
}
