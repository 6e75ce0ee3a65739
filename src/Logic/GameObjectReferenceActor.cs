/*
 * Actor whose instance is stored as a GameObjectReference instead of a direct object link. Each
 * read and write goes through the implicit conversions, so reading performs an ObjectID lookup and
 * writing captures a new GUID.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Character represents a game object reference.
    /// </summary>
    [AdvancedInspector]
    [AddComponentMenu("")]
    public class GameObjectReferenceActor : LogicActor
    {
        [SerializeField]
        [Inspect]
        private GameObjectReference instance;

        public override GameObject Instance
        {
            get
            {
                // Converted through GameObjectReference on every read, so the result can change if
                // the object leaves the scene.
                return instance;
            }
            set
            {
                // Builds a new reference from the object, replacing its ID, name and scene.
                instance = value;
            }
        }
    }
}
