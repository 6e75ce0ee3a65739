/*
 * Easing curves: value runs from 0 to 1 and the result from start to end.
 */
using UnityEngine;

public static class TweenFunctions
{
    public static float easeInOutSine(float start, float end, float value)
    {
        end -= start;
        return -end * 0.5f * (Mathf.Cos(Mathf.PI * value) - 1f) + start;
    }
}
