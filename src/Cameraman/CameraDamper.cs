/*
 * Base for smoothers that move a value from its current state toward a target over delta seconds.
 */
using System.Linq;
using UnityEngine;

namespace Cameraman
{
	public abstract class CameraDamper : ComponentMonoBehaviour
	{
		public abstract Vector3 Process(Vector3 from, Vector3 to, float delta);
		public abstract Quaternion Process(Quaternion from, Quaternion to, float delta);
	}
}
