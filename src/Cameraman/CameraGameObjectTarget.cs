/*
 * Reads position and orientation from a referenced GameObject and applies offset. In World space,
 * offset is added as a translation; in Self space, it is first rotated by this target's
 * orientation. Orientation uses the same offset as Euler degrees, multiplied in before the
 * object's rotation, so one vector acts both as a translation and as a rotation. A missing object
 * gives the origin and identity.
 */
using Inspector;
using Logic;
using UnityEngine;

namespace Cameraman
{
	/// <summary>
	/// Take a GameObject as position and rotation to offset the camera.
	/// </summary>
	[Descriptor(Name = "GameObject Target")]
	[AddComponentMenu("")]
	public class CameraGameObjectTarget : CameraTarget
	{
		/// <summary>
		/// If the offset should be in target space or world space.
		/// </summary>
		[Inspect]
		public Space space;
		
		[Inspect]
		public GameObjectReference target = new GameObjectReference();
		
		/// <summary>
		/// Applies a transformation before returning position.
		/// </summary>
		[Inspect]
		public Vector3 offset = Vector3.zero;
		
		/// <summary>
		/// Draws a translucent green sphere at the computed position in the editor's scene view.
		/// </summary>
		private void OnDrawGizmos()
		{
			if (target == null)
				return;
			
			Gizmos.color = new Color(0f, 1f, 0f, .5f);
			Gizmos.DrawSphere(GetPosition(), .1f);
		}

		public override Vector3 GetPosition()
		{
			// The reference converts to a GameObject, and the null check applies to that result.
			GameObject target = this.target;
			if (target == null)
				return Vector3.zero;
			
			// World space :)
			if (space == Space.World)
				return target.transform.position + offset;
			// ...Target space.
			else
				return GetOrientation() * offset + target.transform.position;
		}
		
		public override Quaternion GetOrientation()
		{
			GameObject target = this.target;
			if (target == null)
				return Quaternion.identity;
			
			return Quaternion.Euler(offset) * target.transform.rotation;
		}
	}
}
