/*
 * Base for steps that change a camera pose; Init is optional.
 */
using UnityEngine;

namespace Cameraman
{
	public abstract class CameraModifier : ComponentMonoBehaviour
	{
		public virtual void Init()
		{

		}
		public abstract CameraTransform Process(CameraTransform transform);
	}
}
