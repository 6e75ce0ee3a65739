/*
 * Draw hook for a 2D view, given camera size, viewport mouse position and time.
 */
using UnityEngine;


namespace ViewPort2DNameSpace
{
    public interface View2dDrawable
    {
        void draw(float viewPortCamOrtoSize, Vector2 viewPortMouse, float ViewTime);
    }
}
