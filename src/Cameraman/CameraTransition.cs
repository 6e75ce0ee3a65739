using UnityEngine;

namespace Cameraman
{
	[Inspector.AdvancedInspector]
	public class CameraTransition : MonoBehaviour
	{
		[Inspector.Inspect]
		[Inspector.CreateDerived]
		public Logic.LogicCondition condition;
		[Inspector.Inspect]
		public CameraBehaviour cameraBehaviour;
		[Inspector.Inspect]
		public CameraTransitionContext inContext;
		[Inspector.Inspect]
		public CameraTransitionContext outContext;

		bool inside = false;
		
		void OnEnable()
		{
			if(Valid() == true) //If cameraBehaviour and TransitionCondition have stuff in them
			{
				condition.Enable();
			}
		}

		void Start()
		{
			if(Valid() == true) //If cameraBehaviour and TransitionCondition have stuff in them
			{
				condition.Init();
			}
		}
		
		void Update()
		{
			if(Valid() == false) //if null 
			{
				return;
			}

			if(condition.Play() == true)
			{
				OnEntered();
			}
			else
			{
				OnExit();
			}
		}

		void OnGUI()
		{
			if(Valid() == false)
			{
				return;
			}

			condition.Draw();
		}

		/*
		* Validate our CameraBehaviour and condition for transitions
		*/
		bool Valid()
		{
			return cameraBehaviour != null && condition != null;//Is True if Cam beh has something and Transition cond has something
		}

		void OnEntered()
		{
			if(inside == true) //You have entered preveously
			{
				return;
			}
			
			inContext.Transition(cameraBehaviour);
			inside = true; //Now you are entering this portion 
		}

		void OnExit()
		{
			if(inside == false) //You have not entered
			{
				return;
			}
			
			outContext.Transition(cameraBehaviour); //You have now exited the desired portion
			inside = false;
		}

		void OnDrawGizmos()
		{
			Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
			Gizmos.DrawCube(transform.position, new Vector3(1, 1, 1));
		}
	}
}
