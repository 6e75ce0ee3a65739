using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Removes a visual depiction of a character from the scene.
    /// </summary>
    [AdvancedInspector]
    [Descriptor(Name = "Unspawn Actor")]
    [AddComponentMenu("")]
    public class UnspawnAction : LogicAction
    {
        public override bool Play()
        {
            SpawnActor actor = Actor as SpawnActor;
            if (actor != null)
            {
                actor.Unspawn();
            }

            return true;
        }
    }
}
