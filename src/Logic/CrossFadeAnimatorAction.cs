/*
 * Cross-fades the target's Animator into a named state on the first Play, then either resolves at
 * once or waits for the transition to finish.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Cameraman;
using Inspector;

namespace Logic
{
  [Descriptor(Name = "Cross Fade Animator")]
  [AddComponentMenu("")]
  [AdvancedInspector]
  public class CrossFadeAnimatorAction :
    LogicAction
  {
      [SerializeField] [Inspect] LogicReference target;
      [SerializeField] [Inspect] float crossTime = 0.5f;
      [Inspect] [SerializeField] string stateName;
      [SerializeField] [Inspect] bool resolveOnStart;

      private bool playing = false;
      private Animator animator;

      public override void Enable()
      {
          playing = false;
          var go = (GameObject)target;
          if (go == null)
              return;
          animator = go.GetComponent<Animator>();
      }

      public override bool Play()
      {
          // A missing Animator or an empty state name resolves immediately, so the sequence isn't
          // blocked.
          if (animator == null || string.IsNullOrEmpty(stateName))
              return true;
          if (!playing) {
              animator.CrossFade(stateName, crossTime);
              playing = true;
              return resolveOnStart;
          }
          // While the cross-fade on layer 0 is in progress, the next state info names the target
          // state; once it no longer matches, the transition has ended.
          return resolveOnStart || !animator.GetNextAnimatorStateInfo(0).IsName(stateName);
      }
  }
}
