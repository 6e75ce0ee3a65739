// Stand-in for UnityEngine.Renderer: holds its sorting layer; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public string sortingLayerName { get; set; }
    }
}
