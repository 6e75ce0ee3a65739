/*
 * Combines several targets into one. Position is the plain average of their positions, and
 * orientation is the product of their orientations in list order. The list is exposed through a
 * property so the inspector can edit it.
 */
using System.Collections.Generic;
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Create a target from multiple ones.
	/// </summary>
	[AddComponentMenu("")]
	[Descriptor(Name = "Multi Target", Description = "Returns the average of all sub-targets")]
	public class CameraMultiTarget : CameraTarget
	{
		/// <summary>
		/// Targets list.
		/// </summary>
		[SerializeField]
		List<CameraTarget> targets = new List<CameraTarget>();

		/// <summary>
		/// Gets or sets targets.
		/// </summary>
		[CreateDerived]
		[Inspect]
		public List<CameraTarget> Targets { get { return targets; } set { targets = value; } }
		
		private void OnDrawGizmos()
		{
			if (targets.Count == 0)
				return;
			
			Gizmos.color = new Color(0f, 1f, .25f, .5f);
			Gizmos.DrawSphere(GetPosition(), .1f);
		}
		
		public override Vector3 GetPosition()
		{
			int count = 0;
			Vector3 result = Vector3.zero;
			
			foreach (var target in targets)
			{
				result += target.GetPosition();
				++count;
			}
			
			// For example, targets at (0,0,0) and (2,4,0) give (1,2,0); OnDrawGizmos returns early
			// on an empty list before reaching this.
			result /= count;
			
			return result;
		}
		
		public override Quaternion GetOrientation()
		{
			Quaternion result = Quaternion.identity;
			
			// Quaternion products depend on order, so reordering the list changes the result; with
			// no targets the result is identity.
			foreach (var target in targets)
				result *= target.GetOrientation();
			
			return result;
		}
	}
}
