// Stand-in for UnityEngine.Renderer and MeshRenderer: hold their sorting layer, materials and enabled state; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public string sortingLayerName { get; set; }

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials { get; set; } = new Material[0];

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
