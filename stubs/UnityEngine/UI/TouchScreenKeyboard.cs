// Stand-in for UnityEngine.TouchScreenKeyboard: the person types on the device console (`key TEXT` ends it, `key` cancels).
using System;

namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default,
        ASCIICapable,
        NumbersAndPunctuation,
        URL,
        NumberPad,
        PhonePad,
        NamePhonePad,
        EmailAddress,
        Social,
        Search
    }

    public class TouchScreenKeyboard
    {
        private static TouchScreenKeyboard open;

        private string typed;

        public string text
        {
            get { return typed; }
            set { typed = value ?? string.Empty; }
        }

        /// <summary>True while the keyboard is on screen; setting false hides it.</summary>
        public bool active { get; set; }

        public bool done { get; private set; }

        public bool wasCanceled { get; private set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            open = new TouchScreenKeyboard();
            open.text = text;
            open.active = true;
            Console.WriteLine("[keyboard] " + keyboardType + (secure ? ", secure" : "") + ", text \"" + open.text
                + "\": type `key TEXT` to enter it, `key` to cancel");
            return open;
        }

        /// <summary>The device console's answer: ends the open keyboard with text, or cancels it when text is null.</summary>
        internal static bool Finish(string text)
        {
            if (open == null || !open.active)
            {
                return false;
            }
            if (text == null)
            {
                open.wasCanceled = true;
            }
            else
            {
                open.text = text;
                open.done = true;
            }
            open.active = false;
            open = null;
            return true;
        }
    }
}
