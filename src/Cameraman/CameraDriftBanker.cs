/*
 * Rolls the camera by how far a target moved sideways in its own frame since the last call,
 * clamped to a limit, while keeping the camera's pitch and yaw.
 */
using UnityEngine;

using Inspector;

namespace Cameraman
{
    [AddComponentMenu("")]
    [Descriptor(Name="Drift Banker", Description="Bank the camera by the side (Z) velocity of a target.")]
    public class CameraDriftBanker : CameraBanker
    {
        [Inspect]
        [CreateDerived]
        public CameraTarget    target;

        private Vector3      previousPosition;
        private Quaternion   previousOrientation;
        
        [Inspect]
        public float        strength = 1.0f;
        [Inspect]
        public float        angleLimit = 25.0f;
     
        public override void Init ()
        {
            if (target == null)
            {
                previousPosition = Vector3.zero;

                return;
            }

            // Seeds the last position so the first Process does not see a jump from the origin.
            previousPosition = target.GetPosition();
        }
        
        public override CameraTransform Process(CameraTransform transform)
        {
            if (target == null)
            {
                return transform;
            }
            

            Quaternion   inverse = Quaternion.Inverse(previousOrientation);
            Vector3      position = target.GetPosition();
            // Movement since the last call, expressed in the target's previous frame; it is a
            // per-call distance, not divided by time.
            Vector3      velocity = inverse * (previousPosition - position);
            Vector3      euler = transform.rotation.eulerAngles;
            // Example: the target moves 0.5 along its own +x, so velocity.x is -0.5 and z is 0.5
            // at strength 1; strength 100 gives 50, clamped to 25.
            float        z = Mathf.Clamp(-strength * velocity.x, -angleLimit, angleLimit);

            transform.rotation = Quaternion.Euler(euler.x, euler.y, z);
            previousPosition = position;
            previousOrientation = target.GetOrientation();
            
            return transform;
        }
    }
}
