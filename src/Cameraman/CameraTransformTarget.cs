/*
 * Follows a Transform, returning its rotation and its position plus an offset that is added either
 * in world axes or after rotation by the target's rotation.
 */
using UnityEngine;

namespace Cameraman
{
    [AddComponentMenu("")]
    [Inspector.Descriptor(Name = "Transform Target")]
    public class CameraTransformTarget : CameraTarget
    {
        [SerializeField, Inspector.Inspect]
        public Transform target;
        [Inspector.Inspect]
        public Space space;
        [Inspector.Inspect]
        public Vector3 offset = Vector3.zero;

        private void OnDrawGizmos()
        {
            if (target == null)
                return;

            Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
            Gizmos.DrawSphere(this.GetPosition(), 0.1f);
        }

        public override Vector3 GetPosition()
        {
            if (target == null)
                return Vector3.zero;

            // An offset of (0,0,1) lands one unit along world Z in World space. In Self space it
            // lands one unit along the target's forward.
            if (this.space == Space.World)
                return target.position + this.offset;

            return this.GetOrientation() * this.offset + target.position;
        }

        public override Quaternion GetOrientation()
        {
            if (target == null)
                return Quaternion.identity;

            return target.rotation;
        }
    }
}
