// Stand-in for the Advanced Inspector plug-in's CollectionAttribute: an editor-only marker with no runtime behaviour.
using System;

namespace Inspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CollectionAttribute : Attribute
    {
        public Type EnumType { get; private set; }

        public CollectionAttribute(Type enumType)
        {
            EnumType = enumType;
        }

        public CollectionAttribute(int size, bool sortable)
        {
        }
    }
}
