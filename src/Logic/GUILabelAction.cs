/*
 * Draws a read-only text label through Unity's immediate-mode GUI at position. The label is tinted
 * by color or, when useStyle is set, drawn with style. The text is the bound variable's value when
 * that variable is a String, and otherwise the localized message. The private fields are
 * serialized and exposed to the inspector through wrapper properties, and IsVariableText and
 * IsUsingStyle are named by Inspect attributes as display conditions. Play does nothing and
 * returns false.
 */
using System;
using UnityEngine;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.AdvancedInspector]
	[Inspector.Descriptor(Name = "GUI Label")]
	public class GUILabelAction : LogicAction
	{
		[SerializeField]
		Localization.TextID message = new Localization.TextID();
		
		[SerializeField]
		VariableBehaviour variableText;
		[Inspector.HelpAttribute("VariableTextType")][Inspector.Inspect]
		public VariableBehaviour VariableText
		{
			get
			{
				return variableText;
			}
			set
			{
				variableText = value;
			}
		}
		
		[SerializeField]
		Rect position;

		[SerializeField]
		bool useStyle;
		
		[SerializeField]
		Color color = Color.white;
		
		[SerializeField]
		GUIStyle style = new GUIStyle();

		/// <summary>
		/// True when no variable is bound; the Inspect attribute on the Message property refers to
		/// this method by name.
		/// </summary>
		public bool IsVariableText()
		{
			return VariableText == null;
		}

		/// <summary>
		/// Reports an error only for a bound variable whose type is not String; null means there is
		/// nothing to show.
		/// </summary>
		public Inspector.HelpAttribute VariableTextType()
		{
			if(variableText != null && variableText.Type != Variable.VariableType.String)
			{
				return new Inspector.HelpAttribute(Inspector.HelpType.Error,"Wrong Variable Type");
			}
			
			return null;
		}
		
		[Inspector.Inspect("IsVariableText")]
		public Localization.TextID Message
		{
			get
			{
				return message;
			}
			set
			{
				message = value;
			}
		}

		public bool IsUsingStyle()
		{
			return UseStyle;
		}
		
		[Inspector.Inspect]
		public Rect Position 
		{
			get 
			{ 
				return position; 
			}
			
			set 
			{
				position = value;
			}
		}

		[Inspector.Inspect]
		public bool UseStyle
		{
			get 
			{ 
				return useStyle; 
			}

			set 
			{ 
				useStyle = value; 
			}
		}

		[Inspector.Bypass][Inspector.Expandable][Inspector.CreateDerived][Inspector.Inspect("IsUsingStyle")]
		public GUIStyle Style
		{
			get 
			{ 
				return style; 
			}

			set 
			{ 
				style = value; 
			}
		}

		[Inspector.Inspect("IsUsingStyle",false)]
		public Color Color 
		{
			get 
			{ 
				return color; 
			}
			set 
			{ 
				color = value; 
			}
		}


		public override bool Play()
		{
			return false;
		}
		
		public override void Draw()
		{
			base.Draw();	

			// GUI.color is shared with later GUI calls, so the previous tint is kept and put back
			// after the label is drawn.
			Color oldColor = GUI.color;
			GUI.color = Color;

			string text;
			
			// A bound variable of any other type falls through to the localized message rather
			// than being cast.
			if(variableText != null && variableText.Type == Variable.VariableType.String)
			{
				text = (string)variableText.Value;
			}
			else
			{
				text = message;
			}

			if(useStyle)
			{
				GUI.Label(position, text,style);
			}
			else
			{
				GUI.Label(position, text);
			}
			
			GUI.color = oldColor;
		}
	}
}
