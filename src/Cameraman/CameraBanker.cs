/*
 * Abstract base for modifiers that change the camera's roll through Process.
 */
using UnityEngine;

namespace Cameraman
{
    public abstract class CameraBanker : CameraModifier
    {
        public override abstract CameraTransform Process(CameraTransform transform);
    }
}
