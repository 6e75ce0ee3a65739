/*
 * Sets isKinematic and useGravity on the Rigidbody of each referenced object and returns true.
 * Entries that resolve to no object, and objects without a Rigidbody, are skipped. Both flags are
 * assigned outright, so false clears them.
 */
using UnityEngine;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.AdvancedInspector][Inspector.Descriptor(Name = "Set RigidBody")]
	public class RigidBodyAction : LogicAction
	{
		[SerializeField][Inspector.Inspect]
		LogicReference[] rigidBodies;
		[SerializeField][Inspector.Inspect]
		bool useGravity;
		[SerializeField][Inspector.Inspect]
		bool isKinematic;


		public override bool Play()
		{
			
			for(int i=0; i<rigidBodies.Length; i++)
			{
				GameObject go = (GameObject)rigidBodies[i];
				
				if(go == null)
				{
					continue;
				}
				
				Rigidbody rb = go.GetComponent<Rigidbody>();
				
				if(rb)
				{
					rb.isKinematic = isKinematic;
					rb.useGravity = useGravity;
				}
			}

			return true;
		}
	}
}
