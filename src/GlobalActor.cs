/*
 * A logic actor whose Instance is a plain stored GameObject and whose Enable does nothing.
 */
using UnityEngine;
using Logic;

public class GlobalActor : LogicActor {
	protected GameObject instance;

	public GlobalActor() : base() {
	}

	public override GameObject Instance {
		get { return instance; }
		set { instance = value; }
	}

	public override void Enable() {
		// nothing needed here
	}
}
