/*
 * Select hook for a 2D view, given camera size, viewport mouse position and time.
 */
using UnityEngine;

namespace ViewPort2DNameSpace
{

    public interface View2dSelectable
    {
        void select(float viewPortCamOrtoSize, Vector2 viewPortMouse, float ViewTime);
    }
}
