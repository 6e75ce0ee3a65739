/*
 * Moves a referenced GameObject along three per-axis curves, added to the position captured at
 * Enable, and resolves once elapsed time reaches the latest final key across the curves.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Cameraman;
using Inspector;

namespace Logic
{
  [AddComponentMenu("")]
  [Descriptor(Name = "Anim Mover")]
  [AdvancedInspector]
  public class AnimMoverAction :
    LogicAction
  {
      [Inspect]
      [SerializeField]
      [Descriptor(1, 0, 0)]
      AnimationCurve xPosition = AnimationCurve.Linear(0, 0, 1, 0);

      [Inspect]
      [SerializeField]
      [Descriptor(0, 1, 0)]
      AnimationCurve yPosition = AnimationCurve.Linear(0, 0, 1, 0);

      [Inspect]
      [SerializeField]
      [Descriptor(0, 0, 1)]
      AnimationCurve zPosition = AnimationCurve.Linear(0, 0, 1, 0);

      [Inspect]
      [SerializeField]
      LogicReference target;

      private float time = 0;
      private float maxTime;
      private Vector3 originPosition;

      public override void Enable()
      {
          time = 0;
          // Each curve's last key time is its length, and the longest curve decides when the
          // action ends; for example, curves ending at 1, 2 and 0.5 give a maxTime of 2.
          var maxX = xPosition.keys[xPosition.keys.Length - 1].time;
          var maxY = yPosition.keys[yPosition.keys.Length - 1].time;
          var maxZ = zPosition.keys[zPosition.keys.Length - 1].time;
          maxTime = Mathf.Max(maxX, maxY, maxZ);
          if (target == null) return;
          var t = (GameObject)target;
          if (t != null)
              originPosition = t.transform.position;
      }

      public override bool Play()
      {
          var t = (GameObject)target;
          if (t == null) return true;
          time += Time.deltaTime;
          // Curve values are offsets from originPosition, so a curve value of 0 leaves that axis
          // where the object stood at Enable.
          t.transform.position = originPosition +
            new Vector3(xPosition.Evaluate(time), yPosition.Evaluate(time), zPosition.Evaluate(time));
          // Returning false keeps the action playing on the next call, with time accumulating from
          // deltaTime.
          return time >= maxTime;
      }
  }
}
