/*
 * Condition that passes once the target EventRouter reports a mouse-up-as-button after Enable. It
 * subscribes Click while enabled and unsubscribes on Disable.
 */
using UnityEngine;
using Events;
using Inspector;

namespace Logic
{
  [AddComponentMenu("")]
  [Descriptor(Name = "Clicked Condition")]
  public class ClickedCondition :
    LogicCondition
  {
      [SerializeField]
      [Inspector.Inspect]
      EventRouter target;

      private bool clicked;

      public override void Enable()
      {
          base.Enable();
          // The flag is reset before subscribing so a click from an earlier enable doesn't carry
          // over.
          clicked = false;
          if (target != null)
              target.MouseUpAsButton += this.Click;
      }

      public override void Disable()
      {
          base.Disable();
          if (target != null)
              target.MouseUpAsButton -= this.Click;
      }

      public override bool Play()
      {
          // With no target the condition never passes.
          if (target == null)
              return false;
          return clicked;
      }

      void Click(object sender)
      {
          clicked = true;
      }
  }
}
