/*
 * Condition that draws an IMGUI button and is met once that button has been pressed. Draw records
 * the press into a flag, Play reports the flag, and Enable clears it, so each time the section is
 * enabled the player must click again. The button uses either a custom GUIStyle or the default
 * style tinted with the chosen colour.
 */
using Inspector;
using Localization;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// The logic action will continue once pressed.
    /// </summary>
    [Descriptor(Name = "GUI Button")]
    [AdvancedInspector]
    [AddComponentMenu("")]
    public class GUIButtonCondition : LogicCondition
    {
        [Inspect]
        public Rect position;

        [Inspect]
        public TextID message = new TextID();

        [Inspect]
        public bool useStyle = false;

        /// <summary>
        /// The tint is only shown when no custom style is used. GUI.color is still set in Draw in
        /// both cases.
        /// </summary>
        [Inspect("IsStyle", false)]
        public Color color = Color.white;

        [Inspect("IsStyle", true)]
        [CreateDerived]
        [Expandable]
        [Bypass]
        public GUIStyle style = new GUIStyle();

        public bool IsStyle()
        {
            return useStyle;
        }

        /// <summary>
        /// Once set, the flag stays true across frames until Enable clears it, so a single click
        /// satisfies the condition for good.
        /// </summary>
        bool pressed = false;

        public override void Enable()
        {
            pressed = false;
        }

        public override bool Play()
        {
            return pressed;
        }

        public override void Draw()
        {
            base.Draw();
            // GUI.color is global IMGUI state, so it is saved here and restored after the button
            // is drawn. This keeps the tint from spreading to other GUI drawn later in the same
            // pass.
            Color oldColor = GUI.color;
            GUI.color = color;

            if (useStyle)
            {
                // GUI.Button returns true only in the event pass where the click happens, which is
                // why the result is latched rather than returned directly.
                if (GUI.Button(position, message, style)) pressed = true;
            }
            else
            {
                if (GUI.Button(position, message)) pressed = true;
            }

            GUI.color = oldColor;
        }
    }
}
