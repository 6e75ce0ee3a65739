/*
 * Orbits the camera around a target from mouse movement, setting only its position. Each frame,
 * the mouse axes become a small rotation that is accumulated in orientation, and the camera is
 * placed distance units along that rotated forward, turned by the target's orientation and moved
 * to the target's position. Init resets the accumulated rotation to defaultOrientation, so it has
 * to run before Process for the default to take effect. The property setters keep speeds and
 * distance non-negative, and keep the angle limits within -90 to 90 with the minimum not above the
 * maximum; values written straight to the fields skip these clamps.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Rotate around a target with the mouse, around its position.
	/// </summary>
	[AddComponentMenu("")]
	[Descriptor(Name = "Input Positioner", Description = "A camera controlled by inputs.")]
	public class CameraInputPositioner : CameraPositioner
	{
		/// <summary>
		/// The rotation point.
		/// </summary>
		[Inspect]
		[CreateDerived]
		public CameraTarget target;
		
		/// <summary>
		/// The horizontal speed for rotation.
		/// </summary>
		[SerializeField]
		float xAxisSpeed = 5f;
		/// <summary>
		/// The vertical rotation speed.
		/// </summary>
		[SerializeField]
		float yAxisSpeed = 5f;
		/// <summary>
		/// The smallest angle possible when rotating horizontaly.
		/// </summary>
		[SerializeField]
		float minimumAngle = -75f;
		/// <summary>
		/// The biggest angle possible when rotating horizontaly.
		/// </summary>
		[SerializeField]
		float maximumAngle = 75f;
		/// <summary>
		/// Distance from the target.
		/// </summary>
		[SerializeField]
		float distance = 4f;
		/// <summary>
		/// The initial orientation.
		/// </summary>
		[Inspect]
		public Vector3 defaultOrientation = new Vector3(180f, 60f, 0f);
		
		/// <summary>
		/// The horizontal speed for rotation.
		/// </summary>
		[Inspect]
		public float XAxisSpeed
		{
			get { return xAxisSpeed; }
			set { xAxisSpeed = Mathf.Clamp(value, 0f, float.MaxValue); }
		}
		
		/// <summary>
		/// The vertical rotation speed.
		/// </summary>
		[Inspect]
		public float YAxisSpeed
		{
			get { return yAxisSpeed; }
			set { yAxisSpeed = Mathf.Clamp(value, 0f, float.MaxValue); }
		}
		
		/// <summary>
		/// The smallest angle possible when rotating horizontaly.
		/// </summary>
		[Inspect]
		public float MinimumAngle
		{
			get { return minimumAngle; }
			// The minimum is bounded above by the current maximum; for example, with a maximum of
			// 75, setting -100 gives -90 and setting 80 gives 75.
			set { minimumAngle = Mathf.Clamp(value, -90f, maximumAngle); }
		}
		
		/// <summary>
		/// The biggest angle possible when rotating horizontaly.
		/// </summary>
		[Inspect]
		public float MaximumAngle
		{
			get { return maximumAngle; }
			// The maximum is bounded below by the current minimum, so the order of assignment
			// matters; for example, with a minimum of -75, setting the maximum to -80 stores -75.
			set { maximumAngle = Mathf.Clamp(value, minimumAngle, 90f); }
		}
		
		/// <summary>
		/// Distance from the target.
		/// </summary>
		[Inspect]
		public float Distance
		{
			get { return distance; }
			set { distance = Mathf.Clamp(value, 0f, float.MaxValue); }
		}

		/// <summary>
		/// The current orientation resulting of the inputs.
		/// </summary>
		Quaternion orientation = Quaternion.identity;
		
		/// <summary>
		/// Restarts the orbit from defaultOrientation read as Euler degrees, discarding all mouse
		/// rotation gathered so far.
		/// </summary>
		public override void Init()
		{
			orientation = Quaternion.Euler(defaultOrientation);
		}
		
		/// <summary>
		/// Vertical mouse motion turns about x and horizontal about y, and multiplying on the right
		/// applies each step about the current orientation's local axes.
		/// </summary>
		public override CameraTransform Process(CameraTransform transform)
		{
			// Orientation resulting of the inputs.
			orientation *= Quaternion.Euler(	Input.GetAxis("Mouse Y") * yAxisSpeed,
												Input.GetAxis("Mouse X") * xAxisSpeed,
												0f);
			Vector3 euler = orientation.eulerAngles;
			orientation = Quaternion.Euler(Mathf.Clamp(Mathf.DeltaAngle(0f, euler.x), minimumAngle, maximumAngle), euler.y, euler.z);
				
			// Forward times distance is rotated by the accumulated orientation, then by the
			// target's orientation, then moved to the target; for example, identity rotations,
			// distance 4 and a target at (1,0,0) give (1,0,4).
			transform.position = target.GetOrientation() * orientation * (Vector3.forward * distance) + target.GetPosition();
			
			return transform;
		}
	}
}
