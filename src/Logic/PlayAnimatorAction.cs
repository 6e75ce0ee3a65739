/*
 * Starts a named state on a referenced object's existing Animator, which Enable looks up but never
 * adds, and reports from Play when the state is done.
 */
using UnityEngine;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "Play Animator")]
	[Inspector.AdvancedInspector]
	public class PlayAnimatorAction : LogicAction
	{
		[SerializeField][Inspector.Inspect]
		LogicReference target;
		[SerializeField][Inspector.Inspect]
		string stateName;
		[SerializeField][Inspector.Inspect]
		bool resolveOnStart;

		bool playing;
		Animator animator;

		public override void Enable()
		{
			playing = false;

			GameObject go = (GameObject)target;
			
			if(go != null)
			{
				animator = go.GetComponent<Animator>();
			}
		}

		public override bool Play()
		{
			if(animator == null || string.IsNullOrEmpty(stateName))
			{
				return true;
			}
			
			// The first call only starts the state and returns resolveOnStart, so the layer-0
			// check runs from the next call on. That check returns true once layer 0 has left the
			// state or its normalizedTime reaches 1, one full pass.
			if(!playing)
			{
				animator.Play(stateName);
				playing = true;
				return resolveOnStart;
			}
			
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			return resolveOnStart || !state.IsName(stateName) || state.normalizedTime >= 1f;
		}
	}
}
