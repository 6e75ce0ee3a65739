/*
 * Describes one camera change and applies it. Transition chooses a CameraBehaviour call by type
 * and passes the stored time, and for some types the stored context as well.
 */
using System;
using UnityEngine;

namespace Cameraman
{
	[Serializable]
	[Inspector.AdvancedInspector]
	public class CameraTransitionContext 
	{
		public enum CameraTransitionType
		{
			None,
			TransitionToDefault,
			TransitionToPrevious,
			TransitionToContext,
			ApplyAdditive,
			RemoveAdditive,
			Reset,
		}

		[Inspector.Inspect(Priority = -1)]
		[SerializeField]
		CameraTransitionType type = CameraTransitionType.None;
		[SerializeField]
		float time;
		[Inspector.Inspect("ShowContext")]
		[SerializeField]
		CameraContext context = new CameraContext();

		[Inspector.Inspect("ShowTime")]
		float Time 
		{
			get
			{
				return time;
			}
			set
			{
				// Negative times become 0.
				time = Mathf.Clamp(value, 0.0f, float.MaxValue);
			}
		}

		/// <summary>
		/// Inspector visibility rule: time is shown for every type except None and Reset, and Reset
		/// never uses it.
		/// </summary>
		bool ShowTime()
		{
			return type != CameraTransitionType.None && type != CameraTransitionType.Reset;
		}

		/// <summary>
		/// Only TransitionToContext and ApplyAdditive use the context, so only they show it.
		/// </summary>
		bool ShowContext()
		{
			return type == CameraTransitionType.ApplyAdditive || type == CameraTransitionType.TransitionToContext;
		}
			
		public void Transition(CameraBehaviour camera)
		{
			if (camera == null || type == CameraTransitionType.None)
			{
				return;
			}

			// TransitionToDefault and TransitionToPrevious ignore the stored context.
			if (type == CameraTransitionType.TransitionToDefault)
			{
				camera.Transition(camera.defaultContext, time);
			}
			else if (type == CameraTransitionType.TransitionToPrevious)
			{
				camera.Transition(camera.PreviousContext, time);
			}
			else if (type == CameraTransitionType.TransitionToContext)
			{
				camera.Transition(context, time);
			}
			else if (type == CameraTransitionType.ApplyAdditive)
			{
				camera.AdditiveTransition(context, time);
			}
			else if (type == CameraTransitionType.RemoveAdditive)
			{
				camera.RemoveAdditive(time);
			}
			else if (type == CameraTransitionType.Reset)
			{
				camera.ContextReset();
			}
		}

		/// <summary>
		/// Replaces the context with the result of CameraContext.Copy, whose set components come
		/// from Instantiate.
		/// </summary>
		public void Copy()
		{
			context = context.Copy();
		}
	}
}
