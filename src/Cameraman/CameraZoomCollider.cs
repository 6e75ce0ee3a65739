using System;
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "Zoom Collider", Description = "A collider that zoom towards a target when a collision is in between")]
	public class CameraZoomCollider : CameraCollider
	{
		[Inspector.CreateDerived]
		[Inspector.Inspect]
		public CameraTarget target; //camera target 
		[Inspector.Inspect]
		public float offset; //Distance to place the camera in front of the obstacle
		[Inspector.Inspect]
		public LayerMask mask;
		
		public override CameraTransform Process(CameraTransform transform)
		{
			if (target == null)
			{
				return transform;
			}
			
			Vector3 targetPosition = target.GetPosition();

			// Ray between the camera and the target.
			Vector3 direction = transform.position - targetPosition;
			direction.Normalize();
			
			Ray ray = new Ray(targetPosition, direction);
			RaycastHit hit;

			// Cast the ray to detect obstacles
			if (Physics.Raycast(ray, out hit, Vector3.Distance(targetPosition, transform.position), mask.value))
			{
				//Get the distance and move the camera in front by the amount we subtract or add to the offset. 
				transform.position = (hit.distance - offset) * direction + targetPosition; 
			}
			return transform;
		}
	}
}
