/*
 * Actor whose instance is created from a prefab template and destroyed again. Enable spawns the
 * instance when spawnOnStart is set, and Disable removes it when unspawnOnEnd is set. SpawnAction
 * and UnspawnAction can also change the instance while the logic is running.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// A character that can appear or disappear.
    /// </summary>
    [AddComponentMenu("")]
    public class SpawnActor : LogicActor
    {
        [Inspect]
        public bool spawnOnStart = true;

        [Inspect]
        public bool unspawnOnEnd = true;

        [SerializeField]
        private GameObject template;

        [Inspect]
        [DontAllowSceneObject]
        public GameObject Template
        {
            get
            {
                return template;
            }
            set
            {
                template = value;
            }
        }

        protected GameObject instance;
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

        public override void Enable()
        {
            // Unity's implicit bool checks that the template exists and has not been destroyed.
            if (spawnOnStart && template)
            {
                Spawn();
            }
        }

        public override void Disable()
        {
            if (unspawnOnEnd && instance)
            {
                Unspawn();
            }
        }

        public virtual void Spawn()
        {
            // Spawning is idempotent: an existing, living instance is kept.
            if (!instance)
            {
                instance = GameObject.Instantiate(template);
            }
        }

        /// <summary>
        /// Clears the field right after destruction, so Spawn and SpawnAction will create a new
        /// instance next time.
        /// </summary>
        public virtual void Unspawn()
        {
            GameObject.Destroy(instance);
            instance = null;
        }
    }
}
