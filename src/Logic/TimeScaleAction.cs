/*
 * Action that asks TimeManager to move to the target time scale over the given duration, then
 * finishes once that much real time has passed.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Changes the game's time scale and continues once the duration has passed.
    /// </summary>
	[AdvancedInspector]
	[AddComponentMenu("")]
    [Descriptor(Name = "Time Scale")]
    public class TimeScaleAction : LogicAction
    {
        [SerializeField]
        [Inspect]
        float scale = 1.0f;

        [SerializeField]
        [Inspect]
        float time;

        float timer;

        public override void Enable()
        {
            timer = time;
        }

        public override bool Play()
        {
            // The timer equals time only before the first tick after Enable, so the target is set
            // once per activation.
            if (timer == time)
            {
                TimeManager.SetTarget(scale, time);
            }

            // Unscaled time is used so the wait is unaffected by the time-scale change it causes.
            // For example, with time 2 and a 0.5 s frame, the action ends on the fourth Play.
            timer -= Time.unscaledDeltaTime;
            return timer <= 0.0f;
        }
    }
}
