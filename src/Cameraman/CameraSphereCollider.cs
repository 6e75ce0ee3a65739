using System;
using System.Linq;
using UnityEngine;

namespace Cameraman
{
	[Inspector.Descriptor(Name = "Sphere Collider", Description = "A collider that is a sphere projection to move towards the target.")]
	[AddComponentMenu("")]
	public class CameraSphereCollider : CameraCollider
	{
		[Inspector.Inspect]
		[Inspector.CreateDerived]
		public CameraTarget target; //Camera target to "fake" collision with
		[Inspector.Inspect]
		public LayerMask mask;
		[SerializeField]
		float radius = 0.5f; //Distance to place the camera in front "fake" wall

		[Inspector.Inspect]
		public float Radius 
		{
			get
			{
				return radius;
			}
			set
			{
				radius = Mathf.Clamp(value, 0.0f, float.MaxValue);
			}
		}

		public override CameraTransform Process(CameraTransform transform)
		{
			if (target == null)
			{
				return transform; //Don't do anything
			}
			
			Vector3 targetPosition = target.GetPosition(); //Get targets "real" position
			Vector3 direction = transform.position - targetPosition; //Get the direction from what cam sees and the "real" position of the target. 
			direction.Normalize();

			Ray ray = new Ray(targetPosition, direction);
			RaycastHit hit;

			// Cast a sphere in front of us to detect collisions.
			if (Physics.SphereCast(ray, radius, out hit, Vector3.Distance(targetPosition, transform.position) + radius, mask.value))
			{
				// On collision we put ourselves infront of the object.
				transform.position = hit.point + hit.normal * radius;
			}

			return transform;
		}
	}
}
