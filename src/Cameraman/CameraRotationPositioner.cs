/*
 * Circles the camera around a target. An angle grows by speed degrees per second from startAngle,
 * becomes a rotation about axis, and turns the fixed offset before that offset is added to the
 * target's position. In Self space the rotation is also taken through the target's orientation, so
 * the orbit turns with the target.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Rotate around a position.
	/// </summary>
	[AddComponentMenu("")]
	[Descriptor(Name = "Rotation Positioner", Description = "Rotate around a target.")]
	public class CameraRotationPositioner : CameraPositioner
	{
		/// <summary>
		/// The target around which the camera will be rotating.
		/// </summary>
		[CreateDerived]
		[Inspect]
		public CameraTarget target;
		/// <summary>
		/// Offset of the initial position.
		/// </summary>
		[Inspect]
		public Vector3 offset;
		/// <summary>
		/// The rotation axis.
		/// </summary>
		[Inspect]
		public Vector3 axis;
		/// <summary>
		/// The speed of rotation.
		/// </summary>
		[Inspect]
		public float speed;
		/// <summary>
		/// Space of rotation.
		/// </summary>
		[Inspect]
		public Space space;
		/// <summary>
		/// The initial angle.
		/// </summary>
		[Inspect]
		public float startAngle;
		/// <summary>
		/// The angle.
		/// </summary>
		float angle;
		
		public override void Init()
		{
			// Init restarts the orbit at startAngle; without it the angle begins at zero.
			angle = startAngle;
		}
		
		/// <summary>
		/// The angle is never wrapped, and axis is normalized so only its direction matters; for
		/// example, speed 90 makes a quarter turn per second.
		/// </summary>
		public override CameraTransform Process (CameraTransform transform)
		{
			if (target == null)
				return transform;

			// Calculate angle.
			angle += speed * Time.deltaTime;
			// Convert in quaternion space.
			Quaternion ori = Quaternion.AngleAxis(angle, axis.normalized);
			
			// Transform positions.
			if (space == Space.World)
				transform.position = target.GetPosition() + ori * offset;
			else
				transform.position = target.GetPosition() + target.GetOrientation() * ori * offset;
			
			return transform;
		}
	}
}
