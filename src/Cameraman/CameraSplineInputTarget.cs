/*
 * Moves a point along a spline from keyboard input. W advances and S retreats at speed units per
 * second, and the travelled distance is clamped between zero and the spline's total length. The
 * result is the spline point at that distance plus offset, which in Self space is rotated to
 * follow the tangent. Both GetPosition and GetOrientation read input and advance the shared
 * distance, so each call in a frame moves the point again.
 */
using Inspector;
using Pathing;
using UnityEngine;

namespace Cameraman
{
	/// <summary>
	/// Move the target by inputs on a spline.
	/// </summary>
	[Descriptor(Name = "Spline Input Target")]
	[AddComponentMenu("")]
	public class CameraSplineInputTarget : CameraTarget
	{
		/// <summary>
		/// The spline used as reference.
		/// </summary>
		[SerializeField]
		Spline spline;
		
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

		public override Vector3 GetPosition()
		{
			if (spline == null)
				return Vector3.zero;
			
			// W wins when both keys are held, because S is only checked otherwise.
			if (Input.GetKey(KeyCode.W))
				position += speed * Time.deltaTime;
			else if (Input.GetKey(KeyCode.S))
				position -= speed * Time.deltaTime;
			
			float totalLength = spline.TotalLength;
			// For example, a total length of 10 and a distance of 10.3 after input leave the point
			// held at 10.
			if (position > totalLength)
				position = totalLength;
			else if (position < 0f)
				position = 0;
			
			Quaternion ori = Quaternion.identity;
			// In Self space, offset is expressed in a frame that looks along the tangent with the
			// spline's up, so its z runs along the path and its x runs sideways.
			if (space == Space.Self)
				ori = Quaternion.LookRotation(spline.GetTangeant(position), spline.transform.up);
			
			return spline.GetPosition(position) + (ori * offset);
		}
		
		public override Quaternion GetOrientation()
		{
			if (spline == null)
				return Quaternion.identity;
			
			if (Input.GetKey(KeyCode.W))
				position += speed * Time.deltaTime;
			else if (Input.GetKey(KeyCode.S))
				position -= speed * Time.deltaTime;
			
			float totalLength = spline.TotalLength;
			if (position > totalLength)
				position = totalLength;
			else if (position < 0f)
				position = 0;
			
			// Orientation looks along the tangent with the spline's up and is turned by offset
			// read as Euler degrees, whatever the space.
			return Quaternion.Euler(offset) * Quaternion.LookRotation(spline.GetTangeant(position), spline.transform.up);
		}
	}
}
