/*
 * Plays an AnimationClip on a referenced object through the legacy Animation component, adding
 * that component if it is missing. Enable finds or adds the component and clears the started flag.
 * The first Play registers the clip under its own name and starts it. Play returns true at once
 * when resolveOnStart is set or clip or component is missing, and otherwise once the clip stops
 * playing.
 */
using UnityEngine;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.AdvancedInspector][Inspector.Descriptor(Name = "Play Animation")]
	public class PlayAnimationClip : LogicAction
	{
		[SerializeField][Inspector.Inspect]
		LogicReference target;
		[SerializeField][Inspector.Inspect]
		AnimationClip clip;
		[Inspector.Inspect][SerializeField]
		bool resolveOnStart;

		bool playing;
		Animation component;

		public override void Enable()
		{
			playing = false;

			GameObject go = (GameObject)target;
			
			if(go == null)
			{
				return;
			}
			
			component = go.GetComponent<Animation>();
			
			if(component == null)
			{
				component = go.AddComponent<Animation>();
			}
		}

		public override bool Play()
		{
			if(clip == null || component == null)
			{
				return true;
			}
			
			if(!playing)
			{
				component.AddClip(clip, clip.name);
				component.Play(clip.name);
				playing = true;
			}
			
			return resolveOnStart || !component.IsPlaying(clip.name);
		}
	}
}
