/*
 * Base for modifiers that set the transform's field of view.
 */
using UnityEngine;

namespace Cameraman
{
	public abstract class CameraFieldOfView : CameraModifier
	{
		public abstract override CameraTransform Process(CameraTransform transform);
	}
}
