/*
 * Turns the camera with mouse movement on each call, building up the look direction in a field
 * that Init resets to world forward.
 */
using UnityEngine;

namespace Cameraman
{
    [Inspector.Descriptor(Name = "First Person Orienter")]
    [AddComponentMenu("")]
	public class CameraFirstPersonOrienter : CameraOrienter
	{
		[Inspector.Inspect]
		public float xAxisSpeed = 5f;
        [Inspector.Inspect]
        public float yAxisSpeed = 5f;
        Vector3 forward;
		
		public override void Init()
		{
			forward = Vector3.forward;
		}
		
		public override CameraTransform Process(CameraTransform transform)
		{
            // Mouse Y is negated so that moving the mouse up tilts the view up. For example, a
            // Mouse X of 1 with speed 5 gives 5 degrees of yaw.
            Vector3 eulerAngles = new Vector3(-Input.GetAxis("Mouse Y") * yAxisSpeed, Input.GetAxis("Mouse X") * xAxisSpeed, 0f);
            eulerAngles = transform.rotation * eulerAngles;
            forward = Quaternion.Euler(eulerAngles) * forward;
			transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
			return transform;
		}
	}
}
