/*
 * Draws a horizontal slider through Unity's immediate-mode GUI that edits a bound float variable
 * between minValue and maxValue. The slider is tinted by color, or drawn with separate track and
 * thumb styles when useStyle is set. With no float variable bound, the slider is still drawn, but
 * disabled and pinned at minValue. Play does nothing and returns false.
 */
using System;
using UnityEngine;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "GUI Slider")]
	[Inspector.AdvancedInspector]
	public class GUISliderAction : LogicAction
	{
		[Inspector.Inspect][Inspector.HelpAttribute("VariableValueType")]
		public VariableBehaviour variableValue;

		[Inspector.Inspect]
		public float minValue;
		
		[Inspector.Inspect]
		public float maxValue;
		
		[Inspector.Inspect]
		public Rect position;
		
		[Inspector.Inspect]
		public bool useStyle;
		
		[Inspector.Inspect("IsUsingStyle",false)]
		public Color color = Color.white;
		
		[Inspector.Inspect("IsUsingStyle",true)][Inspector.CreateDerived][Inspector.Expandable][Inspector.Bypass][SerializeField]
		private GUIStyle styleSlider = new GUIStyle();
		
		[Inspector.Inspect("IsUsingStyle",true)][Inspector.CreateDerived][Inspector.Expandable][Inspector.Bypass][SerializeField]
		private GUIStyle styleThumb= new GUIStyle();
		
		/// <summary>
		/// Gives an error only for a bound variable that is not a Float.
		/// </summary>
		public Inspector.HelpAttribute VariableValueType()
		{
			if(variableValue != null && variableValue.Type != Variable.VariableType.Float)
			{
				return new Inspector.HelpAttribute(Inspector.HelpType.Error,"Wrong Variable Type");
			}
			
			return null;
		}

		public bool IsUsingStyle()
		{
			return useStyle;
		}
		
		public GUISliderAction()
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
			GUI.color = this.color;
			
			// Starts at minValue, so an unbound slider shows its thumb at the lower end.
			float value = minValue;
			
			if(variableValue != null && variableValue.Type == Variable.VariableType.Float)
			{
				value = (float)variableValue.Value;
			}
			else
			{
				// Disabling GUI makes the slider ignore input for this draw.
				GUI.enabled = false;
			}

			if(useStyle)
			{
				value = GUI.HorizontalSlider(position,value,minValue,maxValue,styleSlider,styleThumb);
			}
			else
			{
				value = GUI.HorizontalSlider(position,value,minValue,maxValue);
			}
			
			if(variableValue != null)
			{
				variableValue.Value = value;
			}
			
			// GUI.enabled is set to true for later controls, and the saved tint is restored.
			GUI.enabled=true;
			GUI.color = oldColor;
		}
	}
}
