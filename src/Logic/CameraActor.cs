/*
 * Actor that resolves to the GameObject of whatever Camera.main returns at the moment it is read,
 * or null when there is no main camera.
 */
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// A character that represents the camera.
    /// </summary>
    [AddComponentMenu("")]
    public class CameraActor : LogicActor
    {
        public CameraActor()
        {
            // The default name is only filled in when no name was serialized, so a saved name is
            // kept.
            if (string.IsNullOrEmpty(name))
            {
                name = "Camera";
            }
        }

        public override GameObject Instance
        {
            get
            {
                if (Camera.main == null)
                {
                    return null;
                }

                return Camera.main.gameObject;
            }
            // The setter does nothing, because the instance always comes from Camera.main.
            set
            {
            }
        }
    }
}
