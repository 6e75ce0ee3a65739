/*
 * Places a camera target on a spline at the point projected from another target's position, plus
 * an offset. GetPosition and GetOrientation each redo the projection on every call and share no
 * cached state. If either reference is missing, they return zero and identity.
 */
using UnityEngine;

namespace Cameraman
{
    [AddComponentMenu("")]
    [Inspector.Descriptor(Name = "Spline Projection Target")]
    public class CameraSplineProjectionTarget : CameraTarget
    {
        [SerializeField]
        private Pathing.Spline spline;
        [SerializeField, Inspector.CreateDerived]
        private CameraTarget projectionTarget;
        [SerializeField]
        private float pathOffset;
        [SerializeField]
        private Space space;
        [SerializeField]
        private Vector3 offset = Vector3.zero;

        private void OnDrawGizmos()
        {
            if (projectionTarget == null || spline == null)
                return;

            Gizmos.color = new Color(0f, 1f, 0.5f, 0.5f);
            Gizmos.DrawSphere(this.GetPosition(), 0.1f);
        }

        public override Vector3 GetPosition()
        {
            if (projectionTarget == null || spline == null)
                return Vector3.zero;

            float splinePosition;
            // The projected point comes back as the return value. The spline parameter comes back
            // through splinePosition and is reused for the tangent lookup.
            Vector3 point = spline.Project(projectionTarget.GetPosition(), this.pathOffset, out splinePosition);
            Quaternion orientation = Quaternion.identity;
            // In Self space the offset is rotated into a frame that faces along the tangent, with
            // the spline transform's up. In World space the orientation stays identity, so the
            // offset is added unchanged.
            if (this.space == Space.Self)
                orientation = Quaternion.LookRotation(spline.GetTangeant(splinePosition), this.spline.transform.up);

            return point + orientation * this.offset;
        }

        public override Quaternion GetOrientation()
        {
            if (projectionTarget == null || spline == null)
                return Quaternion.identity;

            float splinePosition;

            this.spline.Project(projectionTarget.GetPosition(), this.pathOffset, out splinePosition);

            // Here the offset is read as Euler angles, not a distance, and is composed on the left
            // of the spline's orientation.
            return Quaternion.Euler(this.offset) * this.spline.GetOrientation(splinePosition);
        }
    }
}
