/*
 * Each frame this plays the onTrue actions when the condition's result turns true and the onFalse
 * actions when it turns false. Start initialises and enables the condition and every action once
 * before any of them are played.
 */
using UnityEngine;
using Inspector;

[AdvancedInspector]
public class LogicSwitch : MonoBehaviour {
	[CreateDerived()]
	[Inspect()]
	public Logic.LogicCondition condition;
	[Inspect()]
	[CreateDerived()]
	public Logic.LogicAction[] onTrue;
	[Inspect()]
	[CreateDerived()]
	public Logic.LogicAction[] onFalse;
	
	private bool result;
	
	void Start () {
		if (condition) {
			condition.Init();
			condition.Enable();
		}
		foreach (Logic.LogicAction a in onTrue) {
			if (a) {
				a.Init();
				a.Enable();
			}
		}
		foreach (Logic.LogicAction a in onFalse) {
			if (a) {
				a.Init();
				a.Enable();
			}
		}
	}
	
	void Update () {
		bool value;	
		if (condition) {
			value = condition.Play();
		} else {
			// With no condition the value is always true, so onTrue fires once on the first frame,
			// because result starts false.
			value = true;
		}

		if (value && !result) {
			if (onTrue.Length > 0) {
				foreach (Logic.LogicAction a in onTrue) {
					if (a) {
						a.Play();
					}
				}
			}
		}
		if (!value && result) {
			if (onFalse.Length > 0) {
				foreach (Logic.LogicAction a in onFalse) {
					if (a) {
						a.Play();
					}
				}
			}
		}
		// Remembered so actions fire only on a change of value, not on every frame it holds.
		result = value;
	}
}
