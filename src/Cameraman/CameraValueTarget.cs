/*
 * Returns one fixed vector as the position and, read as Euler angles in degrees, as the
 * orientation.
 */
using UnityEngine;

namespace Cameraman
{
    [Inspector.Descriptor(Name = "Value Target")]
    [AddComponentMenu("")]
    public class CameraValueTarget : CameraTarget
    {
        [Inspector.Inspect]
        public Vector3 value;

        public override Vector3 GetPosition()
        {
            return this.value;
        }

        public override Quaternion GetOrientation()
        {
            return Quaternion.Euler(this.value);
        }
    }
}
