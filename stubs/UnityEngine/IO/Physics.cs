// Stand-in for UnityEngine.Collider and UnityEngine.Collision: named by event signatures; no physics runs.
namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class Collision
    {
    }
}
