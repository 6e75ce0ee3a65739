using UnityEngine;
using Logic;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.AdvancedInspector][Inspector.Descriptor(Name = "Set Transform")]
	public class SetTransformAction : LogicAction
	{
		[UnityEngine.SerializeField][Inspector.Inspect]
		LogicReference reference;
		[UnityEngine.SerializeField][Inspector.Inspect]
		LogicReference destination;
		[UnityEngine.SerializeField][Inspector.Inspect("IsPosition")]
		Vector3 position;
		[UnityEngine.SerializeField][Inspector.Inspect]
		bool setRotation;
		[UnityEngine.SerializeField][Inspector.Inspect("IsRotation")]
		Quaternion rotation;
		[UnityEngine.SerializeField][Inspector.Inspect]
		bool setPosition = true;

		bool IsPosition()
		{
			return setPosition;
		}

		bool IsRotation()
		{
			return setRotation;
		}

		public override bool Play()
		{
			GameObject g1 = (GameObject)reference;
			GameObject g2 = (GameObject)destination;
			
			if(!g1)
			{
				return true;
			}

			
			if(!g2)
			{
				if(setPosition)
				{
					g1.transform.position = position;
				}
				
				if(setRotation)
				{
					g1.transform.rotation = rotation;
				}
			}	
			else
			{
				
				if(setPosition)
				{
					g1.transform.position = g2.transform.TransformPoint(position);
				}
				
				if(setRotation)
				{
					g1.transform.rotation = g2.transform.rotation * rotation;
				}
			}
			
			return true;
		}
	}
}
