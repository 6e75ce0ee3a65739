// Stand-in for UnityEngine.LayerMask: the engine's built-in layer names (a project adds none here).
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Length ? names[layer] : string.Empty;
        }
    }
}
