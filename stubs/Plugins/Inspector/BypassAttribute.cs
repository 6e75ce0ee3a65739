// Stand-in for the Advanced Inspector plug-in's BypassAttribute: an editor-only marker with no runtime behaviour.
using System;

namespace Inspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class BypassAttribute : Attribute
    {
    }
}
