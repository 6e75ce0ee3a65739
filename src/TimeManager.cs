/*
 * Controls the global game speed through static state shared by the singleton's Update and the
 * static setters. Pausing sets Time.timeScale to zero and remembers the old scale. SetTarget and
 * Set record a target scale, and Update eases toward it with an ease-in-out sine over the
 * requested delay. That delay is counted in real time, so the ease still moves while the scale is
 * low. Every scale change also rescales Time.fixedDeltaTime from a 0.02 second base, unless
 * SuspendPhysic has stretched the physics step to ten seconds. Events report pausing, resuming,
 * each eased step and arrival at the target.
 */
using UnityEngine;
using Inspector;

[AdvancedInspector]
public class TimeManager : Manager<TimeManager>
{
    #region Variable

    /// <summary>
    /// Event triggered when the game is paused.
    /// </summary>
    public static event GenericEventHandler OnPaused;

    /// <summary>
    /// Event triggered when the game is unpaused.
    /// </summary>
    public static event GenericEventHandler OnUnpaused;

    /// <summary>
    /// Event triggered when the deltaTime is changed by the user.
    /// </summary>
    public static event GenericEventHandler OnDeltaTimeChanged;

    /// <summary>
    /// Event triggered when the target deltaTime has been reached.
    /// </summary>
    public static event GenericEventHandler OnTargetTimeReached;

    // Internal used value to set the timeScale correctly on unpause.
    private static float previousScale = 1;
    // Target timeScale of the transition process.
    private static float targetScale = 1;
    // Delay needed to reach the targetScale.
    private static float delay;
    // Remaining time left to reach targetScale.
    private static float timer;
    // Time of the last rendered frame.
    private static float lastFrame;
    // Is the physic update suspended ?
    private static bool physicSuspended;
    // Is the game paused ?
    private static bool paused;

    #endregion

    #region Property

    /// <summary>
    /// Allow to pause the game. Be sure to finish all Time.timeScale operation before
    /// setting this value. The pause process remember the previous timeScale to correctly restore
    /// it upon resume.
    /// </summary>
    public static bool Pause
    {
        get { return paused; }
        set
        {
            // Assigning the same value does nothing, so a second pause cannot overwrite
            // previousScale with 0.
            if (paused == value)
                return;

            paused = value;

            if (paused)
            {
                // The scale in force now is kept for resume, and the time left in the transition
                // moves into delay. Example: delay 2 paused with 0.5 left makes delay 0.5, so
                // after resume the ease restarts from the paused scale and runs over the remaining
                // 0.5 seconds.
                previousScale = Time.timeScale;
                delay = timer;
                Time.timeScale = 0;

                // A suspended ten-second physics step is left untouched while paused.
                if (!physicSuspended)
                    Time.fixedDeltaTime = 0;

                if (OnPaused != null)
                    OnPaused();
            }
            else
            {
                // SetScale also restores fixedDeltaTime as 0.02 times the restored scale, undoing
                // the zero set on pause.
                SetScale(previousScale);
                timer = delay;

                if (OnUnpaused != null)
                    OnUnpaused();
            }
        }
    }

    /// <summary>
    /// Return Time.timeScale.
    /// </summary>
    [Inspect]
    private float TimeScale
    {
        get { return Time.timeScale; }
    }

    /// <summary>
    /// Return Time.deltaTime.
    /// </summary>
    [Inspect]
    private float DeltaTime
    {
        get { return Time.deltaTime; }
    }

    /// <summary>
    /// Return Time.fixedDeltaTime.
    /// </summary>
    [Inspect]
    private float FixedDeltaTime
    {
        get { return Time.fixedDeltaTime; }
    }

    #endregion

    #region Method

    /// <summary>
    /// Update the timeScale if needed, using the targetScale and delay.
    /// </summary>
    private void Update()
    {
        // Only update when necessary.
        if (!paused && targetScale != Time.timeScale)
        {
            // Subtracts the real seconds since the previous Update, so the countdown ignores
            // timeScale.
            timer -= Time.realtimeSinceStartup - lastFrame;

            // Timer starts at delay and only decreases, so delay is positive whenever this branch
            // runs. With Set's zero delay the timer goes to zero or below at once, and the target
            // is applied directly.
            if (timer > 0)
            {
                // Normalized time. lesser than 1 until complete.
                float value = 1 - (timer / delay);
                // Lerp to the targetScale.
                SetScale(TweenFunctions.easeInOutSine(previousScale, targetScale, value));

                // Example: delay 2 with 1.5 left gives value 0.25, a quarter of the eased way from
                // previousScale to targetScale.
                if (OnDeltaTimeChanged != null)
                    OnDeltaTimeChanged();
            }
            else
            {
                // Set the target instantly.
                SetScale(targetScale);

                if (OnTargetTimeReached != null)
                    OnTargetTimeReached();
            }
        }

        // This runs on every frame, paused or not, so time spent paused is not subtracted from the
        // timer after resuming.
        lastFrame = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Set the Time.timeScale value instantly on the next update.
    /// </summary>
    /// <param name="scale">target Time.timeScale value.</param>
    public static void Set(float scale)
    {
        // Asking for the scale already targeted keeps any running ease.
        if (targetScale == scale)
            return;

        SetTarget(scale, 0);
    }

    /// <summary>
    /// Set the Time.timeScale value, lerp the timeScale to this targetScale in the given delay.
    /// </summary>
    /// <param name="scale">target Time.timeScale value.</param>
    /// <param name="time">time needed to reach the target Time.timeScale value.</param>
    public static void SetTarget(float scale, float time)
    {
        // An equal target leaves the running timer alone, so repeated calls do not restart the
        // ease.
        if (targetScale == scale)
            return;

        // Timer counts down in Update while delay keeps the full length for normalising, so both
        // must be set together.
        timer = time;
        delay = time;
        targetScale = scale;
        // The ease starts from the scale in force now; while paused that scale is kept for resume.
        if (!paused)
            previousScale = Time.timeScale;
    }

    /// <summary>
    /// Instantly reset the timeScale, and the fixedUpdate unless the physic is suspended.
    /// </summary>
    public static void Reset()
    {
        // Clears both ends of the ease so Update has nothing left to transition; the paused flag
        // is left as it is.
        targetScale = 1;
        previousScale = 1;
        Time.timeScale = 1;

        // 0.02 seconds is the base step that SetScale multiplies by the scale.
        if (!physicSuspended)
            Time.fixedDeltaTime = 0.02f;
    }

    /// <summary>
    /// Instantly set a new time scale and update
    /// the fixedUpdate accordingly.
    /// </summary>
    /// <param name="value">Value of Time.timeScale to set.</param>
    private static void SetScale(float value)
    {
        // Example: scale 0.5 gives fixedDeltaTime 0.01, so physics keeps about 50 steps per real
        // second instead of falling to 25.
        Time.timeScale = value;

        // Update physics if needed.
        if (!physicSuspended)
            Time.fixedDeltaTime = 0.02f * value;
    }

    /// <summary>
    /// Set the fixedDeltaTime to a long interval so the physic update is suspended.
    /// </summary>
    public static void SuspendPhysic()
    {
        // A ten-second step makes FixedUpdate rare. The flag stops SetScale, Pause and Reset from
        // overwriting this step.
        Time.fixedDeltaTime = 10;
        physicSuspended = true;
    }

    /// <summary>
    /// Resume the time by restoring the fixedDeltaTime according to
    /// the current timeScale.
    /// </summary>
    public static void ResumePhysic()
    {
        // The step is rebuilt from the current scale, because scale changes made while suspended
        // never touched fixedDeltaTime.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        physicSuspended = false;
    }
    #endregion
}
