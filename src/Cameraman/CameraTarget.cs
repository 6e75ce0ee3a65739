/*
 * Base for things the camera follows or aims at, giving their position and orientation.
 */
using UnityEngine;

namespace Cameraman
{
	public abstract class CameraTarget : ComponentMonoBehaviour
	{
		public virtual void Init()
		{

		}

		public abstract Vector3 GetPosition();
		public abstract Quaternion GetOrientation();
	}
}
