/*
 * Draws an editable single-line text field through Unity's immediate-mode GUI. Its contents live
 * in a bound string variable or, when none of that type is bound, in a private field. Each Draw
 * reads the current text, passes it through GUI.TextField, and writes the returned text back to
 * the same place, so typing persists across frames. Tint and optional style work as in the other
 * GUI actions. Play does nothing and returns false.
 */
using System;
using UnityEngine;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.AdvancedInspector]
	[Inspector.Descriptor(Name = "GUI Text")]
	public class GUITextAction : LogicAction
	{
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
		/// Holds the typed text when no string variable is bound; it starts empty and, being
		/// private and unmarked, is not serialized.
		/// </summary>
		string internalValue = string.Empty;
		
		public Inspector.HelpAttribute VariableTextType()
		{
			if(variableText != null && variableText.Type != Variable.VariableType.String)
			{
				return new Inspector.HelpAttribute(Inspector.HelpType.Error,"Wrong Variable Type");
			}
			
			return null;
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

		/// <summary>
		/// The Inspect conditions on Style and Color both name UseStyle, one with true and the
		/// other with false, tying the two to opposite values of that flag.
		/// </summary>
		[Inspector.Bypass][Inspector.CreateDerived][Inspector.Expandable][Inspector.Inspect("UseStyle",true)]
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

		[Inspector.Inspect("UseStyle",false)]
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

		public GUITextAction()
		{
		}

		public override bool Play()
		{
			return false;
		}
		
		public override void Draw()
		{
			base.Draw();	

			Color oldColor = GUI.color;
			GUI.color = Color;
			
			string text;
			
			// Reading and writing back use the same type test, so text typed into the field is
			// stored where it was read from.
			if(variableText != null && variableText.Type == Variable.VariableType.String)
			{
				text = (string)variableText.Value;
			}
			else
			{
				text = internalValue;
			}

			if(useStyle)
			{
				text = GUI.TextField(position,text,style);
			}
			else
			{
				text = GUI.TextField(position,text);
			}
			
			if(variableText != null && variableText.Type == Variable.VariableType.String)
			{
				variableText.Value = text;
			}
			else
			{
				internalValue = text;
			}
			
			GUI.color = oldColor;
		}
	}
}
