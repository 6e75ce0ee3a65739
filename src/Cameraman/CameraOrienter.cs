/*
 * Base for modifiers that set the camera's rotation.
 */
using UnityEngine;

namespace Cameraman
{
	public abstract class CameraOrienter : CameraModifier
	{
		public abstract override CameraTransform Process(CameraTransform transform);
	}
}
