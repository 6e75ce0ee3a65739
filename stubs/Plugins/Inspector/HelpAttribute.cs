// Stand-in for the Advanced Inspector plug-in's HelpAttribute: an editor-only marker with no runtime behaviour.
using System;

namespace Inspector
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public class HelpAttribute : Attribute
    {
        public string MethodName { get; private set; }
        public HelpType Type { get; private set; }
        public string Message { get; private set; }

        public HelpAttribute(string methodName)
        {
            MethodName = methodName;
        }

        public HelpAttribute(HelpType type, string message)
        {
            Type = type;
            Message = message;
        }
    }
}
