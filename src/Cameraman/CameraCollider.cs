/*
 * Abstract modifier base whose subclasses must implement Process on a camera transform.
 */
using UnityEngine;

namespace Cameraman
{
    public abstract class CameraCollider : CameraModifier
    {
        public override abstract CameraTransform Process(CameraTransform transform);
    }
}
