/*
 * Moves and rotates a referenced object over motionTime seconds, adding a share of translation and
 * Euler rotation each frame in proportion to Time.deltaTime. Enable resets the timer. Play returns
 * false while moving, and true on the finishing frame or when the target resolves to no object.
 */
using UnityEngine;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.AdvancedInspector][Inspector.Descriptor(Name = "Mover")]
	public class MoverAction : LogicAction
	{
		[Inspector.Inspect][SerializeField]
		LogicReference target;
		[SerializeField][Inspector.Inspect]
		Vector3 translation;
		[SerializeField][Inspector.Inspect]
		Vector3 rotation;
		[SerializeField][Inspector.Inspect]
		float motionTime;



		private float timer;

		public override void Enable()
		{
			timer = 0f;
		}

		public override bool Play()
		{
			GameObject go = (GameObject)target;
			
			if(go == null)
			{
				return true;
			}
				
			timer += Time.deltaTime;
			
			// On the last frame only the part before the end is applied. With motionTime 2, timer
			// 1.9 and deltaTime 0.3, remaining is 0.3 - 0.2 = 0.1, so the total lands on
			// translation. A motionTime of zero or less applies everything at once.
			if(timer >= motionTime)
			{
				float remaining = Time.deltaTime - (timer - motionTime);

				if(translation != Vector3.zero)
				{
					go.transform.position += motionTime > 0f ? translation / motionTime * remaining : translation;
				}
				
				if(rotation != Vector3.zero)
				{
					go.transform.eulerAngles += motionTime > 0f ? rotation / motionTime * remaining : rotation;
				}
				
				return true;
			}
			else
			{
				// This branch runs only while timer, which never drops below zero, is under
				// motionTime, so motionTime is positive here.
				if(translation != Vector3.zero)
				{
					go.transform.position += translation / motionTime * Time.deltaTime;
				}
				
				if(rotation != Vector3.zero)
				{
					go.transform.eulerAngles += rotation /motionTime * Time.deltaTime;
				}
			}
			
			return false;
		}
	}
}
