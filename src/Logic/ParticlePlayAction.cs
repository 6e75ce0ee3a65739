/*
 * Starts or stops a particle system, passing true so that child systems are affected too; a
 * missing system is skipped and Play always returns true.
 */
using UnityEngine;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "Particle Play")]
	[Inspector.AdvancedInspector]
	public class ParticlePlayAction : LogicAction
	{
		[SerializeField][Inspector.Inspect]
		ParticleSystem system;
		[SerializeField][Inspector.Inspect]
		bool play;

		public override bool Play()
		{
			if(system!=null)
			{
				if(play) system.Play(true);
				else system.Stop(true);
			}
			return true;
		}
	}
}
