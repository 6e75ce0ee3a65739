/*
 * Actor backed by a GameObject that is assigned directly and serialized. Reading and writing
 * Instance go straight to that field, with no lookup.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// A character that represents a scene object.
    /// </summary>
    [AddComponentMenu("")]
    [AdvancedInspector]
    public class GameObjectActor : LogicActor
    {
        [SerializeField]
        public GameObject instance;

        [Inspect]
        public override GameObject Instance
        {
            get
            {
                return instance;
            }
            set
            {
                instance = value;
            }
        }
    }
}
