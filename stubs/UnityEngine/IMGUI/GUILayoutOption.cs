// Stand-in for UnityEngine.GUILayoutOption: a layout hint; nothing is laid out, so it holds nothing.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }
}
