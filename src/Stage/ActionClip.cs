/*
 * Wraps one LogicAction as a timeline clip, forwarding the clip's Init, Enable, Play, Draw and
 * Stop steps to it after the base clip bookkeeping.
 */
using System;
using UnityEngine;

namespace Stage {
  [Inspector.AdvancedInspector]
  public class ActionClip : StageClip {
    [Inspector.Inspect]
    [Inspector.DisplayAsParent]
    public Logic.LogicAction action;

    public override void Init() {
      base.Init();
      action.Init();
    }

    public override void Enable() {
      base.Enable();
      action.Enable();
    }

    protected override bool Play() {
      return action.Play();
    }

    public override void Draw() {
      action.Draw();
    }

    public override void Stop() {
      base.Stop();
      action.Disable();
    }

    public override void Copy() {
      // Swaps the shared action for the object its Instantiate returns, then points that object's
      // Owner back at this clip before calling its Copy.
      action = action.Instantiate() as Logic.LogicAction;
      action.Owner = this;
      action.Copy();
    }

    public override string ToString() {
      if (!action) return "Action Missing";
      return action.ToString();
    }
  }
}
