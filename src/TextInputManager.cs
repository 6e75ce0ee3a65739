/*
 * Show opens the platform touch keyboard and starts a coroutine on Universe.Instance that checks
 * it once per frame until the keyboard reference is cleared. While the keyboard is active, the
 * text is cut to the limit each frame and passed to OnUpdate. Once the keyboard is inactive,
 * cancellation fires OnCancel and completion fires OnDone, and both then call Hide to close the
 * keyboard, stop the coroutine and drop those listeners. OnPostDone is left out of that reset and
 * stays set until ClearOnPostDone is called.
 */
using System.Collections;
using UnityEngine;

public class TextInputManager : Manager<TextInputManager>
{
    public event StringEventHandler OnUpdate;
    public event StringEventHandler OnDone;
    public event GenericEventHandler OnCancel;
    public event GenericEventHandler OnPostDone;

    public GameObject UInputFieldTemplate;

    /// <summary>
    /// This is true while Show's reference is held, until Hide clears it, not while the platform
    /// keyboard's own active flag is set.
    /// </summary>
    public bool keyboardIsActive => (keyboard != null);

    private TouchScreenKeyboard keyboard = null;
    /// <summary>
    /// A value of zero or less means no limit.
    /// </summary>
    private int max = 0;
    private Coroutine update = null;

    public void Show(string text, int maxCharacters = 0,
        TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
        bool secure = false)
    {
        // The two false arguments turn off autocorrection and multiline entry.
        keyboard = TouchScreenKeyboard.Open(text, keyboardType, false, false, secure);

        max = maxCharacters;

        update = Universe.Instance.StartCoroutine(UpdateInput());
    }

    public void Hide()
    {
        if (keyboard != null)
        {
            keyboard.active = false;
            keyboard = null;
        }

        if (update != null)
        {
            Universe.Instance.StopCoroutine(update);
        }

        ClearEvents();
    }

    public void ClearEvents()
    {
        OnUpdate = null;
        OnDone = null;
        OnCancel = null;

        if (update != null)
        {
            Universe.Instance.StopCoroutine(update);
        }
    }

    public void SwitchField()
    {
        if (OnDone != null)
        {
            OnDone(null, GetText());
        }

        ClearEvents();
    }

    string GetText()
    {
        // With max 5 and typed text "abcdefg", the result is "abcde". Shorter text is returned
        // unchanged.
        if (max > 0)
        {
            if (keyboard.text.Length == 0)
            {
                return string.Empty;
            }
            else if (keyboard.text.Length > max)
            {
                return keyboard.text.Substring(0, max);
            }
        }

        return keyboard.text;
    }

    public void ClearOnPostDone()
    {
        OnPostDone = null;
    }

    IEnumerator UpdateInput()
    {
        while (keyboard != null)
        {
            if (keyboard.active)
            {
                // Strip text if it goes beyond defined limit
                if (max > 0 && keyboard.text.Length > max)
                {
                    keyboard.text = keyboard.text.Substring(0, max);
                }

                // Handle on update
                if (OnUpdate != null)
                {
                    OnUpdate(null, GetText());
                }
            }
            else if (keyboard.wasCanceled)
            {
                // Handle on cancel
                if (OnCancel != null)
                {
                    OnCancel();
                }

                Hide();
            }
            else if (keyboard.done)
            {
                // Handle on done
                if (OnDone != null)
                {
                    OnDone(null, GetText());
                }

                // Hide runs before OnPostDone, so post-done listeners see the keyboard closed and
                // the other listeners already cleared.
                Hide();

                // On post done event
                if (OnPostDone != null)
                {
                    OnPostDone();
                }
            }

            // The coroutine waits one frame between checks.
            yield return null;
        }
    }
}
