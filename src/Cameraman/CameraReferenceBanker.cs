/*
 * Copies a target's roll onto the camera while keeping the camera's own pitch and yaw; with no
 * target the pose passes through unchanged.
 */
using UnityEngine;

using Inspector;

namespace Cameraman
{
    [AddComponentMenu("")]
    [Descriptor(Name="Reference Banker", Description="Bank the camera by the banking of another object.")]
    public class CameraReferenceBanker : CameraBanker
    {
        [Inspect]
        [CreateDerived]
        public CameraTarget    target;
        
        public override CameraTransform Process(CameraTransform transform)
        {
            if (target == null)
            {
                return transform;
            }

            Vector3      euler = transform.rotation.eulerAngles;

            // Only the target's Z Euler angle is used.
            transform.rotation = Quaternion.Euler(euler.x, euler.y, target.GetOrientation().eulerAngles.z);
            
            return transform;
        }
    }
}
