/*
 * Builds a position or an orientation from chosen components of up to three targets. Each target's
 * Axis flags decide which of x, y and z it writes into a vector that starts at zero. Targets are
 * applied in the order A, B, C, so a later target overwrites components an earlier one set.
 * Orientation does the same with Euler angles and converts the result back to a quaternion.
 * Missing targets are skipped, and components no target selects stay zero.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Takes up to three target and uses their axis for output.
	/// </summary>
	[AddComponentMenu("")]
	[Descriptor(Name = "Axis Splitter Target")]
	public class CameraAxisSplitterTarget : CameraTarget
	{
		/// <summary>
		/// The target A's axes to use as outputs.
		/// </summary>
		[SerializeField]
		[Inspect]
		[Enum(true)]
		[Descriptor(Name = "Target A Axis")]
		Axis targetAAxis;
		/// <summary>
		/// Target A.
		/// </summary>
		[Inspect]
		[CreateDerived]
		[SerializeField]
		CameraTarget targetA;
		
		/// <summary>
		/// The target B's axes to use as outputs.
		/// </summary>
		[SerializeField]
		[Inspect]
		[Enum(true)]
		[Descriptor(Name = "Target B Axis")]
		Axis targetBAxis;
		/// <summary>
		/// Target B.
		/// </summary>
		[SerializeField]
		[Inspect]
		[CreateDerived]
		CameraTarget targetB;
		
		/// <summary>
		/// The target C's axes to use as outputs.
		/// </summary>
		[SerializeField]
		[Inspect]
		[Enum(true)]
		[Descriptor(Name = "Target C Axis")]
		Axis targetCAxis;
		/// <summary>
		/// Target C.
		/// </summary>
		[SerializeField]
		[Inspect]
		[CreateDerived]
		CameraTarget targetC;
	
		public override Vector3 GetPosition()
		{
			// For example, A flagged X|Y at (1,2,3) and B flagged Y at (4,5,6) give (1,5,0).
			Vector3 pos = Vector3.zero;
			
			if (targetA != null)
				Assign(targetAAxis, ref pos, targetA.GetPosition());
			if (targetB != null)
				Assign(targetBAxis, ref pos, targetB.GetPosition());
			if (targetC != null)
				Assign(targetCAxis, ref pos, targetC.GetPosition());
			
			return pos;
		}
		
		/// <summary>
		/// Axis is tested as bit flags, so one value can select several components; for example,
		/// X|Z copies the input's x and z and leaves the output's y as it was.
		/// </summary>
		void Assign(Axis axis, ref Vector3 output, Vector3 input)
		{
			if ((axis & Axis.X) == Axis.X)
				output.x = input.x;
			if ((axis & Axis.Y) == Axis.Y)
				output.y = input.y;
			if ((axis & Axis.Z) == Axis.Z)
				output.z = input.z;
		}
		
		/// <summary>
		/// Angles from eulerAngles are in 0 to 360, and each component is taken independently, so
		/// yaw can come from one target and pitch from another.
		/// </summary>
		public override Quaternion GetOrientation()
		{
			Vector3 euler = Vector3.zero;
			
			if (targetA != null)
				Assign(targetAAxis, ref euler, targetA.GetOrientation().eulerAngles);
			if (targetB != null)
				Assign(targetBAxis, ref euler, targetB.GetOrientation().eulerAngles);
			if (targetC != null)
				Assign(targetCAxis, ref euler, targetC.GetOrientation().eulerAngles);
			
			return Quaternion.Euler(euler);
		}
	}
}
