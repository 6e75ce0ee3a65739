// Stand-in for the Advanced Inspector plug-in's RestrictAttribute: an editor-only marker with no runtime behaviour.
using System;

namespace Inspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RestrictAttribute : Attribute
    {
        public string MethodName { get; private set; }

        public RestrictAttribute(string methodName)
        {
            MethodName = methodName;
        }
    }
}
