/*
 * Plays an AudioItem through AudioManager at the target's offset point, optionally parented to the
 * target, or without a position when there is no target. It then resolves either at once or when
 * the sound stops playing.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Audio;
using Cameraman;
using Inspector;

namespace Logic
{
  [AdvancedInspector]
  [AddComponentMenu("")]
  [Descriptor(Name = "Audio Action")]
  public class AudioAction :
    LogicAction
  {
      [Inspect]
      [SerializeField]
      [DontAllowSceneObject]
      AudioItem audioItem;

      [Inspect]
      [SerializeField]
      LogicReference target;

      [Inspect("HasTarget")]
      [SerializeField]
      bool parentToTarget;

      [Inspect("HasTarget")]
      [SerializeField]
      Vector3 offset = Vector3.zero;

      [Inspect]
      [SerializeField]
      bool resolveOnStart;

      [Inspect]
      [SerializeField]
      bool stopOnResolve;

      AudioObject source;

      private bool HasTarget()
      {
          var go = (GameObject)target;
          if (go == null || !go)
              return false;
          return true;
      }

      public override void Enable()
      {
          // Clearing source lets each Enable start a fresh sound on the next Play.
          source = null;
          base.Enable();
      }

      public override bool Play()
      {
          if (audioItem == null) return true;
          // The sound starts only on the first Play after Enable; later calls only poll the stored
          // source.
          if (source == null) {
              var go = (GameObject)target;
              if (go != null) {
                  if (parentToTarget)
                      source = AudioManager.Play(audioItem, go.transform.TransformPoint(offset), go.transform);
                  else
                      source = AudioManager.Play(audioItem, go.transform.TransformPoint(offset));
              }
              else {
                  source = AudioManager.Play(audioItem);
              }
              // If AudioManager returns no source, the action resolves at once instead of waiting
              // for a sound that never plays.
              if (source == null) {
                  return true;
              }
          }
          // With resolveOnStart the action ends on the same call that starts the sound; otherwise
          // it waits until the source is no longer playing.
          return resolveOnStart || (source != null && !source.IsPlaying);
      }

      public override void Disable()
      {
          // The sound is stopped on disable only when stopOnResolve is set; otherwise it keeps
          // playing after the action ends.
          if (source != null && stopOnResolve) {
              source.Stop();
          }
      }
  }
}
