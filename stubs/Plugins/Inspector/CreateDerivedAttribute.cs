// Stand-in for the Advanced Inspector plug-in's CreateDerivedAttribute: an editor-only marker with no runtime behaviour.
using System;

namespace Inspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CreateDerivedAttribute : Attribute
    {
    }
}
