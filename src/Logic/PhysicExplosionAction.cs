/*
 * Applies Unity's explosion force to rigidbodies around a referenced origin and returns true,
 * doing nothing when the origin resolves to no object.
 */
using UnityEngine;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.AdvancedInspector][Inspector.Descriptor(Name = "Physic Explosion")]
	public class PhysicExplosionAction : LogicAction
	{
		[SerializeField][Inspector.Inspect]
		LogicReference origin;
		[SerializeField][Inspector.Inspect]
		float force;
		[SerializeField][Inspector.Inspect]
		float range;


		public override bool Play()
		{
			GameObject o = (GameObject)origin;
			
			if(o == null)
			{
				return true;
			}

			Vector3 center = o.transform.position;
			
			// range serves as both the search radius and the explosion radius passed below.
			Collider[] colliders = Physics.OverlapSphere(center,range);
			
			foreach(Collider collider in colliders)
			{
				// Only Rigidbodies on the collider's own object are found, and a body reached
				// through several colliders receives the force once per collider.
				Rigidbody[] rbs = collider.GetComponents<Rigidbody>();
				
				foreach(Rigidbody rb in  rbs)
				{
					rb.AddExplosionForce(force,center,range);
				}
			}

			return true;
		}
	}
}
