/*
 * Holds one camera setup made of optional positioners, orienters, dampers, a collider, a banker, a
 * shaker and a field-of-view modifier, plus weights that blend the paired positioners and
 * orienters. Update passes a transform through them in a fixed order: position, collision,
 * position damping, orientation, banking, rotation damping, shake, then field of view.
 * AdditiveUpdate and JumpCut follow the same order without the dampers, and AdditiveUpdate starts
 * from a neutral transform. Copy builds a separate setup, and Init prepares the modifiers before
 * use.
 */
using System;
using UnityEngine;

namespace Cameraman
{
	[Serializable]
	[Inspector.AdvancedInspector]
	public sealed class CameraContext
	{
		[Inspector.Inspect]
		[Inspector.CreateDerived]
		public CameraFieldOfView fieldOfView;
		[Inspector.Inspect]
		[Inspector.CreateDerived]
		public CameraPositioner positionerA;
		[Inspector.Inspect]
		[Inspector.CreateDerived]
		public CameraPositioner positionerB;
		[Inspector.Inspect]
		[Inspector.CreateDerived]
		public CameraDamper positionDamper;
		[Inspector.CreateDerived]
		[Inspector.Inspect]
		public CameraOrienter orienterA;
		[Inspector.CreateDerived]
		[Inspector.Inspect]
		public CameraOrienter orienterB;
		[Inspector.Inspect]
		[Inspector.CreateDerived]
		public CameraDamper orientationDamper;
		[Inspector.Inspect]
		[Inspector.CreateDerived]
		public CameraCollider collider;
		[Inspector.CreateDerived]
		[Inspector.Inspect]
		public CameraBanker banker;
		[Inspector.Inspect]
		[Inspector.CreateDerived]
		public CameraShaker shaker;
		/// <summary>
		/// Blend used when both positioners are set: 0 gives positionerA's result, 1 gives
		/// positionerB's, and 0.5 gives the midpoint.
		/// </summary>
		[Inspector.Inspect]
		[Inspector.RangeValue(0f, 1f)]
		public float positionnersWeight = 0.5f;
		[Inspector.Inspect]
		[Inspector.RangeValue(0f, 1f)]
		public float orientersWeight = 0.5f;

		public CameraContext()
		{
		}

		/// <summary>
		/// Copies both weights and each component that is set, through its Instantiate call; slots
		/// that are not set stay null in the copy.
		/// </summary>
		public CameraContext Copy()
		{
			CameraContext copy = new CameraContext();
			copy.positionnersWeight = positionnersWeight;
			copy.orientersWeight = orientersWeight;

			if (banker)
				copy.banker = (CameraBanker)banker.Instantiate();
			if (shaker)
				copy.shaker = (CameraShaker)shaker.Instantiate();
			if (collider)
				copy.collider = (CameraCollider)collider.Instantiate();
			if (positionerA)
				copy.positionerA = (CameraPositioner)positionerA.Instantiate();
			if (positionerB)
				copy.positionerB = (CameraPositioner)positionerB.Instantiate();
			if (positionDamper)
				copy.positionDamper = (CameraDamper)positionDamper.Instantiate();
			if (orienterA)
				copy.orienterA = (CameraOrienter)orienterA.Instantiate();
			if (orienterB)
				copy.orienterB = (CameraOrienter)orienterB.Instantiate();
			if (orientationDamper)
				copy.orientationDamper = (CameraDamper)orientationDamper.Instantiate();
			if (fieldOfView)
				copy.fieldOfView = (CameraFieldOfView)fieldOfView.Instantiate();

			return copy;
		}

		/// <summary>
		/// Only modifiers get Init here; the two dampers are not called.
		/// </summary>
		public void Init()
		{
			if (positionerA != null)
				positionerA.Init();
			if (positionerB != null)
				positionerB.Init();
			if (orienterA != null)
				orienterA.Init();
			if (orienterB != null)
				orienterB.Init();
			if (collider != null)
				collider.Init();
			if (banker != null)
				banker.Init();
			if (shaker != null)
				shaker.Init();
			if (fieldOfView != null)
				fieldOfView.Init();
		}
		
		/*
		 * Process an input transform and return a resulting one.
		 * deltaTime is used by the dampers.
		 */
		public CameraTransform Update(CameraTransform transform, float deltaTime)
		{
			// The input is left unchanged so the dampers below can use its position and rotation
			// as the point the camera starts from.
			CameraTransform result = new CameraTransform(transform.fieldOfView, transform.position, transform.rotation);

			// With both positioners set, each processes the same input and their results are
			// merged by weight; with neither set, the input passes through.
			if (positionerA != null && positionerB == null)
				result = positionerA.Process(result);
			else if (positionerA == null && positionerB != null)
				result = positionerB.Process(result);
			else if (positionerA != null && positionerB != null)
				result = CameraTransform.Merge(positionerA.Process(result), positionerB.Process(result), positionnersWeight);

			if (collider != null)
				result = collider.Process(result);

			// Damping runs only in play mode, so in the editor the camera snaps to the computed
			// position. In play mode it moves from the input position toward the collided result
			// over deltaTime.
			if (positionDamper != null && Application.isPlaying)
				result.position = positionDamper.Process(transform.position, result.position, deltaTime);
			
			// Orienters run after position damping, so an orienter that reads the position sees
			// the damped one.
			if (orienterA != null && orienterB == null)
				result = orienterA.Process(result);
			else if (orienterA == null && orienterB != null)
				result = orienterB.Process(result);
			else if (orienterA != null && orienterB != null)
				result = CameraTransform.Merge(orienterA.Process(result), orienterB.Process(result), orientersWeight);

			if (banker != null)
				result = banker.Process(result);

			// Same play-mode rule as for position; rotation damping starts from the input
			// rotation.
			if (orientationDamper != null  && Application.isPlaying)
				result.rotation = orientationDamper.Process(transform.rotation, result.rotation, deltaTime);

			// Shake is applied after damping, so the dampers never smooth it out.
			if (shaker != null)
				result = shaker.Process(result);

			if (fieldOfView != null)
				result = fieldOfView.Process(result);

			return result;
		}

		public CameraTransform AdditiveUpdate()
		{
			// Starts from zero field of view, the origin and the identity rotation, so any field a
			// modifier does not set stays neutral in the result.
			CameraTransform result = new CameraTransform(0f, Vector3.zero, Quaternion.identity);

			if (positionerA != null && positionerB == null)
				result = positionerA.Process(result);
			else if (positionerA == null && positionerB != null)
				result = positionerB.Process(result);
			else if (positionerA != null && positionerB != null)
				result = CameraTransform.Merge(positionerA.Process(result), positionerB.Process(result), positionnersWeight);

			if (collider != null)
				result = collider.Process(result);

			if (orienterA != null && orienterB == null)
				result = orienterA.Process(result);
			else if (orienterA == null && orienterB != null)
				result = orienterB.Process(result);
			else if (orienterA != null && orienterB != null)
				result = CameraTransform.Merge(orienterA.Process(result), orienterB.Process(result), orientersWeight);

			if (banker != null)
				result = banker.Process(result);

			if (shaker != null)
				result = shaker.Process(result);

			if (fieldOfView != null)
				result = fieldOfView.Process(result);

			return result;
		}

		/// <summary>
		/// Gives the target pose at once: neither damper nor the shaker runs, and no deltaTime is
		/// taken.
		/// </summary>
		public CameraTransform JumpCut(CameraTransform transform)
		{
			CameraTransform result = new CameraTransform(transform.fieldOfView, transform.position, transform.rotation);
			if (positionerA != null && positionerB == null)
				result = positionerA.Process(result);
			else if (positionerA == null && positionerB != null)
				result = positionerB.Process(result);
			else if (positionerA != null && positionerB != null)
				result = CameraTransform.Merge(positionerA.Process(result), positionerB.Process(result), positionnersWeight);

			if (collider != null)
				result = collider.Process(result);

			if (orienterA != null && orienterB == null)
				result = orienterA.Process(result);
			else if (orienterA == null && orienterB != null)
				result = orienterB.Process(result);
			else if (orienterA != null && orienterB != null)
				result = CameraTransform.Merge(orienterA.Process(result), orienterB.Process(result), orientersWeight);

			if (banker != null)
				result = banker.Process(result);

			if (fieldOfView != null)
				result = fieldOfView.Process(result);

			return result;
		}
	}
}
