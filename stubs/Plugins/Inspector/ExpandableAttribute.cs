// Stand-in for the Advanced Inspector plug-in's ExpandableAttribute: an editor-only marker with no runtime behaviour.
using System;

namespace Inspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExpandableAttribute : Attribute
    {
        public bool Expandable { get; private set; }

        public ExpandableAttribute()
        {
            Expandable = true;
        }

        public ExpandableAttribute(bool expandable)
        {
            Expandable = expandable;
        }
    }
}
