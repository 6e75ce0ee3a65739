// Stand-in for UnityEngine.LayerMask: a mask of layers (value: one bit per layer; a new field holds Nothing)
// and the engine's built-in layer names (a project adds none here).
namespace UnityEngine
{
    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }

        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Length ? names[layer] : string.Empty;
        }
    }
}
