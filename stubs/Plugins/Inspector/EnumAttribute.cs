// Stand-in for the Advanced Inspector plug-in's EnumAttribute: shows an enum as flags when masked; no runtime behaviour.
using System;

namespace Inspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class EnumAttribute : Attribute
    {
        public bool Masked { get; private set; }

        public EnumAttribute(bool masked)
        {
            Masked = masked;
        }
    }
}
