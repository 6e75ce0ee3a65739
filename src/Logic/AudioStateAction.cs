/*
 * Plays the configured audio item when a state is reached. With playOnAnimator set it passes the
 * root's transform to AudioManager; otherwise it plays without a transform.
 */
using Audio;
using UnityEngine;

namespace Logic
{
	public class AudioStateAction : LogicStateAction
	{
		public AudioItem audio;
		public bool playOnAnimator;

		public override void Play(GameObject root)
		{
			if (playOnAnimator)
			{
				AudioManager.Play(audio, root.transform);
			}
			else
			{
				AudioManager.Play(audio);
			}
		}
	}
}
