/*
 * Base for modifiers that add shake to the camera transform.
 */
using UnityEngine;

namespace Cameraman
{
	public abstract class CameraShaker : CameraModifier
	{
		public abstract override CameraTransform Process(CameraTransform transform);
	}
}
