// Stand-in for the Advanced Inspector plug-in's IgnoreBaseAttribute: an editor-only marker with no runtime behaviour.
using System;

namespace Inspector
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IgnoreBaseAttribute : Attribute
    {
    }
}
