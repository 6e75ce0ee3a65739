/*
 * Actor that is named "Player" by default, but Instance always returns null and the setter ignores
 * assignments, so anything that resolves it gets no object.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// A character that represents the player.
    /// </summary>
    [AddComponentMenu("")]
    public class PlayerActor : LogicActor
    {
        public PlayerActor()
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "Player";
            }
        }

        public override GameObject Instance
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
    }
}
