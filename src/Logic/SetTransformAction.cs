/*
 * Places a referenced object by position and rotation, each applied only when setPosition or
 * setRotation is true. Play returns true whether or not anything moved. Without a destination the
 * stored values are world-space; with one they are taken relative to the destination object.
 */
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

		/// <summary>
		/// Named by the Inspect attribute on position; IsRotation plays the same part for rotation.
		/// </summary>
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
			GameObject referenceObject = (GameObject)reference;
			GameObject destinationObject = (GameObject)destination;
			
			if(!referenceObject)
			{
				return true;
			}

			
			if(!destinationObject)
			{
				if(setPosition)
				{
					referenceObject.transform.position = position;
				}
				
				if(setRotation)
				{
					referenceObject.transform.rotation = rotation;
				}
			}	
			else
			{
				
				// position is a local point in the destination's space, so it is scaled and
				// rotated with the destination. For example, a destination at (10, 0, 0) with no
				// rotation and unit scale turns (0, 1, 0) into (10, 1, 0).
				if(setPosition)
				{
					referenceObject.transform.position = destinationObject.transform.TransformPoint(position);
				}
				
				if(setRotation)
				{
					// The stored rotation is composed after the destination's own rotation, so it
					// acts as an offset relative to the destination.
					referenceObject.transform.rotation = destinationObject.transform.rotation * rotation;
				}
			}
			
			return true;
		}
	}
}
