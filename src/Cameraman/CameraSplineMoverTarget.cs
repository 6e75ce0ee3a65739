/*
 * Moves a point along a spline automatically. Each GetPosition or GetOrientation call adds speed
 * times the frame time to a shared distance, so calling both in one frame advances it twice. The
 * position is read pathOffset further along than that distance, plus offset, which in Self space
 * is rotated into the tangent frame. The orientation comes from the spline at the distance, turned
 * by offset as Euler degrees.
 */
using UnityEngine;
using Inspector;
using Pathing;

namespace Cameraman
{
	/// <summary>
	/// Move a target on a spline.
	/// </summary>
	[Descriptor(Name = "Spline Mover Target")]
	[AddComponentMenu("")]
	public class CameraSplineMoverTarget : CameraTarget
	{
		/// <summary>
		/// The spline used as reference.
		/// </summary>
		[SerializeField]
		Spline spline;
		/// <summary>
		/// Offsets the lookAt position compared to the node position.
		/// </summary>
		[SerializeField]
		float pathOffset;
		/// <summary>
		/// Identifies which side is up in the spline, so up will be pointed to the spline.
		/// </summary>
		[SerializeField]
		Space space;
		/// <summary>
		/// Position of the node of the spine, used from distance traveled.
		/// </summary>
		float position = 0;
		/// <summary>
		/// Applies speed to the node moving.
		/// </summary>
		[SerializeField]
		float speed = 1f;
		/// <summary>
		/// Applies a transformation before returning position.
		/// </summary>
		[SerializeField]
		Vector3 offset = Vector3.zero;

		/// <summary>
		/// Distance to look a head to the current position while keeping the spline orientation when look at is activated.
		/// </summary>
		const float LOOKAT_OFFSET = 0.25f;

		public override Vector3 GetPosition()
		{
			if (spline == null)
				return Vector3.zero;

			// The distance is never clamped or wrapped here, so behaviour past the spline's end
			// comes from the spline's own methods.
			position += Time.deltaTime * speed;
			
			Quaternion ori = Quaternion.identity;
			// The tangent frame is taken at the distance itself, not at distance plus pathOffset
			// where the point is read.
			if (space == Space.Self)
				ori = Quaternion.LookRotation(spline.GetTangeant(position), spline.transform.up);
			
			return spline.GetPosition(position + pathOffset) + (ori * offset);
		}
		
		public override Quaternion GetOrientation()
		{
			if (spline == null)
				return Quaternion.identity;

			position += Time.deltaTime * speed;
				
			// Get position and orientation.
			return Quaternion.Euler(offset) * spline.GetOrientation(position);
		}
	}
}
