/*
 * Logic action that sets the active state of every referenced GameObject to the activate flag and
 * resolves in a single Play call.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Cameraman;
using Inspector;

namespace Logic
{
  [Descriptor(Name = "Activate GameObject")]
  [AddComponentMenu("")]
  [AdvancedInspector]
  public class ActivateAction :
    LogicAction
  {
      [SerializeField] [Inspect] LogicReference[] targets;
      [SerializeField] [Inspect] bool activate = true;

      public override bool Play()
      {
          foreach (var reference in targets) {
              var target = (GameObject)reference;
              // References that don't resolve to a GameObject are skipped, so the remaining
              // targets are still processed.
              if (target == null) continue;
              target.SetActive(activate);
          }
          return true;
      }
  }
}
