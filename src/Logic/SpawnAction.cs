/*
 * Logic action that creates the owning SpawnActor's instance from its template when none exists
 * yet. The new instance is placed at the target's position and rotation plus the configured
 * offsets, or at the offsets in world space when there is no target.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Creates a visual depiction of a character in the scene.
    /// </summary>
    [Descriptor(Name = "Spawn Actor")]
    [AdvancedInspector]
    [AddComponentMenu("")]
    class SpawnAction : LogicAction
    {
        [Inspect]
        [SerializeField]
        LogicReference target;

        [SerializeField]
        [Inspect]
        Vector3 position;

        [SerializeField]
        [Inspect]
        Vector3 rotation;

        public override bool Play()
        {
            // Actions owned by anything other than a SpawnActor have nothing to spawn, so the
            // action reports finished straight away.
            SpawnActor actor = Actor as SpawnActor;
            if (actor == null)
            {
                return true;
            }

            // An existing instance is left untouched, so running the action again does not create
            // duplicates or move the object.
            if (actor.Instance == null && actor.Template != null)
            {
                actor.Instance = GameObject.Instantiate(actor.Template);

                // The implicit LogicReference conversion resolves the target through whichever
                // source its type selects.
                GameObject reference = target;
                if (reference != null)
                {
                    // Offsets are added per axis in world space. For example, a target at (2,0,5)
                    // with a position of (0,1,0) spawns the instance at (2,1,5).
                    actor.Instance.transform.position = new Vector3(reference.transform.position.x + position.x,
                        reference.transform.position.y + position.y,
                        reference.transform.position.z + position.z);
                    // The rotation is added as Euler angles: a target yaw of 90 plus a rotation of
                    // (0,45,0) gives a yaw of 135.
                    actor.Instance.transform.eulerAngles = new Vector3(reference.transform.eulerAngles.x + rotation.x,
                        reference.transform.eulerAngles.y + rotation.y, reference.transform.eulerAngles.z + rotation.z);
                }
                else
                {
                    actor.Instance.transform.position = position;
                    actor.Instance.transform.eulerAngles = rotation;
                }
            }

            // Reports finished only when an instance exists, so a missing template keeps the
            // action pending.
            return actor.Instance != null;
        }
    }
}
