// Stand-in for the Advanced Inspector plug-in's InspectorLevel: the detail levels named by [Inspect(level)]; no runtime behaviour.
using System;

namespace Inspector
{
    public enum InspectorLevel
    {
        Basic,
        Advanced,
        Debug
    }
}
