// Stand-in for the Advanced Inspector plug-in's InspectAttribute: an editor-only marker with no runtime behaviour.
using System;

namespace Inspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class InspectAttribute : Attribute
    {
        public int Priority { get; set; }
        public string MethodName { get; set; }
        public InspectorLevel Level { get; set; }

        public InspectAttribute()
        {
        }

        public InspectAttribute(int priority)
        {
            Priority = priority;
        }

        public InspectAttribute(string methodName)
        {
            MethodName = methodName;
        }

        public InspectAttribute(string methodName, bool condition)
        {
            MethodName = methodName;
        }

        public InspectAttribute(string methodName, int priority)
        {
            MethodName = methodName;
            Priority = priority;
        }

        public InspectAttribute(InspectorLevel level)
        {
            Level = level;
        }
    }
}
