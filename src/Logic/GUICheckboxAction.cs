/*
 * Draws a checkbox through Unity's immediate-mode GUI each time Draw runs. The checkbox is tinted
 * by color or, when useStyle is set, drawn with style. Its label comes from a bound string
 * variable, or from the localized message when no such variable is bound. Its checked state is
 * read from a bound boolean variable or from a private field. The toggle's result is written back
 * to that same place on every call, so the state carries over between frames. Play does nothing
 * and returns false.
 */
using UnityEngine;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "GUI Checkbox")]
	[Inspector.AdvancedInspector]
	public class GUICheckboxAction : LogicAction
	{
		[Inspector.Inspect("VariableText")]
		public Localization.TextID message = new Localization.TextID();

		[Inspector.Inspect][Inspector.HelpAttribute("VariableTextType")]
		public VariableBehaviour variableText;

		[Inspector.Inspect][Inspector.HelpAttribute("VariableValueType")]
		public VariableBehaviour variableValue;
		
		[Inspector.Inspect]
		public Rect position;

		[Inspector.Inspect]
		public bool useStyle;
		
		[Inspector.Inspect("IsUsingStyle", false)][SerializeField]
		Color color = Color.white;
		
		[Inspector.Inspect("IsUsingStyle")][Inspector.CreateDerived][Inspector.Expandable][Inspector.Bypass]
		public GUIStyle style = new GUIStyle();

		/// <summary>
		/// Holds the checked state between Draw calls when no boolean variable is bound. Being
		/// private and unmarked, it is not serialized, so it starts false.
		/// </summary>
		private bool internalValue;

		public bool IsVariableText()
		{
			return variableText==null;
		}

		public Inspector.HelpAttribute VariableTextType()
		{
			// Returns an error help entry only when a variable is bound and is not a String; an
			// empty slot yields null.
			if(variableText != null && variableText.Type != Variable.VariableType.String)
			{
				return new Inspector.HelpAttribute(Inspector.HelpType.Error,"Wrong Variable Type");
			}
			
			return null;
		}

		public Inspector.HelpAttribute VariableValueType()
		{
			if(variableValue != null && variableValue.Type != Variable.VariableType.Boolean)
			{
				return new Inspector.HelpAttribute(Inspector.HelpType.Error,"Wrong Variable Type");
			}
			
			return null;
		}

		public bool IsUsingStyle()
		{
			return useStyle;
		}

		public GUICheckboxAction()
		{
		}

		public override bool Play()
		{
			return false;
		}
		
		public override void Draw()
		{
			base.Draw();

			// GUI.color is global state seen by every later GUI call, so the previous tint is
			// saved here and restored at the end.
			Color oldColor = GUI.color;
			GUI.color = this.color;
			
			string text;
			bool value;
			
			// A bound variable of the wrong type is ignored rather than cast, and the text falls
			// back to the localized message, which converts implicitly to string.
			if(variableText != null && variableText.Type == Variable.VariableType.String)
			{
				text = (string)variableText.Value;
			}
			else
			{
				text = message;
			}

			if(variableValue != null && variableValue.Type == Variable.VariableType.Boolean)
			{
				value = (bool)variableValue.Value;
			}
			else
			{
				value = internalValue;
			}

			if(useStyle)
			{
				value = GUI.Toggle(position,value,text,style);
			}
			else
			{
				value = GUI.Toggle(position,value,text);
			}
			
			// This repeats the type test used for reading, so the toggle's result goes back to
			// wherever the value was read from.
			if(variableValue != null && variableValue.Type == Variable.VariableType.Boolean)
			{
				variableValue.Value = value;
			}
			else
			{
				internalValue = value;
			}
			
			GUI.color = oldColor;
		}
	}
}
