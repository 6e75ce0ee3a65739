/*
 * Replaces the camera's roll with a fixed angle while keeping its pitch and yaw.
 */
using UnityEngine;

using Inspector;

namespace Cameraman
{
    [AddComponentMenu("")]
    [Descriptor(Name="Value Banker", Description="Bank the camera by a fixed value.")]
    public class CameraValueBanker : CameraBanker
    {
        [Inspect][RangeValue(-180, 180)]
        public float        angle = 0.0f;
        
        public override CameraTransform Process(CameraTransform transform)
        {
            Vector3      euler = transform.rotation.eulerAngles;
            
            // The angle is set, not added, so any earlier roll is discarded.
            transform.rotation = Quaternion.Euler(euler.x, euler.y, angle);
            
            return transform;
        }
    }
}
