/*
 * Pans the camera across a plane when the mouse nears a screen edge. The offset accumulates every
 * frame in the plane's local x and y, scaled by how far the cursor sits inside the edge band. The
 * position is that offset rotated by planarDirection's orientation and added to planarPosition's
 * position. Because offset persists between frames, the camera stays wherever it was panned.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// A camera controller where a point is moved by the mouse position on the axis.
	/// </summary>
	[Descriptor(Name = "Pan Positioner", Description = "A camera controlled by mouse near edges of screen.")]
	[AddComponentMenu("")]
	public class CameraPanPositioner : CameraPositioner
	{
		/// <summary>
		/// Postion on the plane the camera is moving, for calculation.
		/// </summary>
		Vector3 offset;

		/// <summary>
		/// The absolute position of the plane the camera can move on.
		/// </summary>
		[Inspect]
		[CreateDerived]
		public CameraTarget planarPosition;
		/// <summary>
		/// The absolute orientation of the plane the camera can move on.
		/// </summary>
		[Inspect]
		[CreateDerived]
		public CameraTarget planarDirection;
		/// <summary>
		/// Size of the area the edges of the screen that triggers the camera to move.
		/// </summary>
		[Inspect]
		public float edgeSize = 50f;
		/// <summary>
		/// Speed of the camera when moving.
		/// </summary>
		[Inspect]
		public float speed = 1f;
		
		public override CameraTransform Process(CameraTransform transform)
		{
			if (planarPosition == null || planarDirection == null)
				return transform;
			
			Vector3 mousePos = Input.mousePosition;

			// Depth into the band maps linearly from 0 at its inner border to 1 at the screen
			// edge; for example, edgeSize 50 and mouse x 10 give (50-10)/50 = 0.8 times speed per
			// second.
			if (mousePos.x < edgeSize)
				offset.x -= ((edgeSize - mousePos.x) / edgeSize) * speed * Time.deltaTime;
			if (mousePos.y < edgeSize)
				offset.y -= ((edgeSize - mousePos.y) / edgeSize) * speed * Time.deltaTime;
			// The right and top bands start edgeSize pixels short of the screen size, with mouse
			// coordinates in pixels from the bottom-left corner as Unity reports them.
			float xEnd = Screen.width - edgeSize;
			if (mousePos.x > xEnd)
				offset.x += ((mousePos.x - xEnd) / edgeSize) * speed * Time.deltaTime;
			float yEnd = Screen.height - edgeSize;
			if (mousePos.y > yEnd)
				offset.y += ((mousePos.y - yEnd) / edgeSize) * speed * Time.deltaTime;

			// The z component of offset is never changed here, so movement stays within the plane.
			transform.position = planarDirection.GetOrientation() * offset + planarPosition.GetPosition();
			
			return transform;
		}
	}
}
