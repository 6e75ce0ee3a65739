/*
 * A serializable reference to a prefab by its Resources path.
 */
[System.Serializable]
public class GameObjectRef : UWeakReference<UnityEngine.GameObject>
{
}
