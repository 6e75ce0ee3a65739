/*
 * Reparents each referenced child under the object the parent reference resolves to, or detaches
 * it to the scene root when the parent resolves to nothing. Null children are skipped, and Play
 * always returns true.
 */
using UnityEngine;
using Logic;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.AdvancedInspector][Inspector.Descriptor(Name = "Set Parent")]
	public class SetParentAction : LogicAction
	{
		[UnityEngine.SerializeField][Inspector.Inspect]
		LogicReference[] children;
		[UnityEngine.SerializeField][Inspector.Inspect]
		LogicReference parent;

		public override bool Play()
		{
			GameObject p = (GameObject)parent;
			
			for(int i=0; i<children.Length; i++)
			{
				GameObject c = (GameObject)children[i];
				
				if(c == null)
				{
					continue;
				}
				
				if(p != null)
				{
					// Assigning transform.parent keeps the child's world position and rotation, so
					// it does not visibly move.
					c.transform.parent = p.transform;
				}
				else
				{
					c.transform.parent = null;
				}
			}
			
			return true;
		}
	}
}
