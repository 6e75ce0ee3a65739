using System.Linq;
using UnityEngine;

namespace Cameraman
{
	public struct CameraTransform
	{
		public float fieldOfView;
		public Vector3 position;
		public Quaternion rotation;

		public CameraTransform(float fieldOfView, Vector3 position, Quaternion rotation)
		{
			this.fieldOfView = fieldOfView;
			this.position = position;
			this.rotation = rotation;
		}

		/// <summary>
		/// Merge takes two transforms and merges them (Lerp) using the weight float for fov pos rot.
		/// </summary>
		/// <param name="transformA"> One of the transform to be merged </param>
		/// <param name="transformB"> The other transform to be merged </param>
		/// <param name="weight"> The level out of 1 of the amount of transformB to be lerped with A </param>
		/// <returns> Returns a single transform of the inputted transform A and B combined by the inputted value of weight </returns>
		public static CameraTransform Merge(CameraTransform transformA, CameraTransform transformB, float weight)
		{
			return new CameraTransform()
			{
				fieldOfView = Mathf.Lerp(transformA.fieldOfView, transformB.fieldOfView, weight),
				position = Vector3.Lerp(transformA.position, transformB.position, weight),
				rotation = Quaternion.Slerp(transformA.rotation, transformB.rotation, weight),
			};
		}

		/// <summary>
		/// Adds two transforms together using the weight float for fov pos rot.
		/// </summary>
		/// <param name="target"> One of the transform to be added </param>
		/// <param name="add"> The other transform to be added </param>
		/// <param name="weight"> The level out of 1 for the amount of add to affect the base target transform </param>
		/// <returns> A return camera transfrom that has the add and weight values applied </returns>
		public static CameraTransform Add(CameraTransform target, CameraTransform add, float weight)
		{
			return new CameraTransform()
			{
				fieldOfView = target.fieldOfView + add.fieldOfView * weight,
				position = target.position + add.position * weight,
				rotation = target.rotation * Quaternion.Slerp(Quaternion.identity, add.rotation, weight),
			};
		}

		/// <summary>
		/// Removes one camera transform from another.
		/// </summary>
		/// <remarks>
		/// Calculates the effect of the remove camera transfrom and applies it to the target.
		/// </remarks>
		/// <param name="target"> The Camera tranfrom to be affected </param>
		/// <param name="remove"> The camera transfrom removed from the target </param>
		/// <param name="weight"> The level out of 1 to which to affect the target with </param>
		/// <returns> Returns the target camera transform with the effect of the transform remove and weight applied </returns>
		public static CameraTransform Remove(CameraTransform target, CameraTransform remove, float weight)
		{
			return new CameraTransform()
			{
				fieldOfView = target.fieldOfView - remove.fieldOfView * weight,
				position = target.position - remove.position * weight,
				rotation = target.rotation * Quaternion.Slerp(Quaternion.identity, Quaternion.Inverse(remove.rotation), weight),
			};
		}
	}
}
