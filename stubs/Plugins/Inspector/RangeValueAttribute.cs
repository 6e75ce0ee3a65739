// Stand-in for the Advanced Inspector plug-in's RangeValueAttribute: an editor-only marker with no runtime behaviour.
using System;

namespace Inspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RangeValueAttribute : Attribute
    {
        public float Min { get; private set; }
        public float Max { get; private set; }

        public RangeValueAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}
