/*
 * Instantiates a template object near a referenced target, optionally parents it to that target,
 * and adds a SelfDestructFX component when selfDestroy is set. Play returns true whether or not
 * anything was spawned.
 */
using UnityEngine;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.AdvancedInspector][Inspector.Descriptor(Name = "Particle Spawn")]
	public class ParticleSpawnAction : LogicAction
	{
		[Inspector.Inspect][SerializeField]
		GameObject template;
		[SerializeField][Inspector.Inspect]
		LogicReference target;
		[SerializeField][Inspector.Inspect]
		Vector3 offset;
		[SerializeField][Inspector.Inspect]
		bool selfDestroy = true;
		[Inspector.Inspect][SerializeField]
		bool parentToTarget = true;

		public override bool Play()
		{
			if(template == null)
			{
				return true;
			}
			
			GameObject tgt = (GameObject)target;
			
			if(tgt == null)
			{
				return true;
			}
			
			// offset is in the target's local space, so it turns and scales with the target; the
			// copy also takes the target's rotation.
			GameObject fx = GameObject.Instantiate(template,tgt.transform.TransformPoint(offset),tgt.transform.rotation);
			
			if(parentToTarget)
			{
				fx.transform.parent = tgt.transform;
			}
			
			SelfDestructFX sdfx = fx.GetComponent<SelfDestructFX>();
			
			// A template that already carries SelfDestructFX keeps it even when selfDestroy is
			// false.
			if(sdfx == null && selfDestroy)
			{
				fx.AddComponent<SelfDestructFX>();
			}
			return true;
		}
	}
}
