/*
 * Moves from one target's position along another target's forward direction, by a distance that
 * the mouse scroll wheel changes and that is clamped between min and max.
 */
using UnityEngine;

namespace Cameraman
{
    [Inspector.Descriptor(Name = "Zoom Target")]
    [AddComponentMenu("")]
    public class CameraZoomTarget : CameraTarget
    {
        [Inspector.Inspect, Inspector.CreateDerived]
        public CameraTarget linearPosition;
        [Inspector.Inspect, Inspector.CreateDerived]
        public CameraTarget linearDirection;

        [Inspector.Inspect]
        public float speed;
        [Inspector.Inspect]
        public float min;
        [Inspector.Inspect]
        public float max;

        /// <summary>
        /// The zoom distance persists between calls and changes only inside GetPosition, so each
        /// call applies the current scroll input again.
        /// </summary>
        private float offset = 0f;

        public override Vector3 GetPosition()
        {
            if (linearPosition == null || linearDirection == null)
                return Vector3.zero;

            // With offset 2, scroll axis 0.1 and speed 10, the new distance is 3 before clamping.
            this.offset = Mathf.Clamp(offset + Input.GetAxis("Mouse ScrollWheel") * this.speed, min, max);

            return linearPosition.GetPosition() + linearDirection.GetOrientation() * Vector3.forward * this.offset;
        }

        public override Quaternion GetOrientation()
        {
            if (linearDirection == null)
                return Quaternion.identity;

            return linearDirection.GetOrientation();
        }
    }
}
