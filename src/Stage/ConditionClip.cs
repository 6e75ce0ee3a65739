/*
 * Turns a LogicCondition into a timeline clip whose Play succeeds when the condition's Play does,
 * or when it fails if inversed is set; the other lifecycle calls are forwarded to the condition.
 */
using Inspector;
using UnityEngine;

namespace Stage {
  [AdvancedInspector]
  public class ConditionClip : StageClip {
    [Inspect]
    [DisplayAsParent]
    public Logic.LogicCondition condition;

    [Inspect]
    public bool inversed;

    [Inspect]
    public bool waitForCondition = true;

    public override void Run() {
      base.Run();

      // With waitForCondition off, the clip posts and resolves after its first Run, whatever the
      // condition returned. The field is written directly, so the State setter's Repaint is
      // skipped.
      if (!waitForCondition && state != ClipState.Resolved) {
        Post();
        state = ClipState.Resolved;
      }
    }

    public override void Draw() {
      condition.Draw();
    }

    public override void Init() {
      base.Init();
      condition.Init();
    }

    public override void Enable() {
      base.Enable();
      condition.Enable();
    }

    protected override bool Play() {
      bool play = condition.Play();

      if (inversed) return !play;

      return play;
    }

    public override void Stop() {
      base.Stop();
      condition.Disable();
    }

    public override void Copy() {
      condition = condition.Instantiate() as Logic.LogicCondition;
      condition.Owner = this;
      condition.Copy();
    }

    public override string ToString() {
      if (!condition) return "Condition Missing";
      return condition.ToString();
    }
  }
}
