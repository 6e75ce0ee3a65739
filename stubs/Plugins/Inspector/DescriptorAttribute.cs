// Stand-in for the Advanced Inspector plug-in's DescriptorAttribute: an editor-only marker with no runtime behaviour.
using System;

namespace Inspector
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public class DescriptorAttribute : Attribute
    {
        public string Name { get; set; }
        public string Description { get; set; }

        public DescriptorAttribute()
        {
        }

        public DescriptorAttribute(float r, float g, float b)
        {
        }
    }
}
