/*
 * Base of every timeline clip: a span between a start and an end checkpoint on one track, driven
 * each frame by a state machine. The checkpoints call Init, Enable and then Run. Run counts down
 * the delay, calls the subclass Play until it returns true, waits out the length and then posts,
 * which may jump to another checkpoint. Move links the clip to checkpoints that are found or
 * created, and has the stage prune the ones left empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Inspector;
using UnityEngine;

namespace Stage {
  [AdvancedInspector]
  public abstract class StageClip : ComponentMonoBehaviour, Logic.ILogicOwner {
    public const float DEFAULT_SIZE = 75.0f;
    public const float SCALE_HEIGHT = 6.0f;

    public StageCheckpoint startCheckpoint;
    public StageCheckpoint endCheckpoint;
    public StageTrack track;
    public StageActor sceneActor;
    public Logic.LogicActor Actor {
      get { return sceneActor.actor; }
    }

    public Logic.LogicActor[] AvailableActors {
      get {
        return scene.Actors.Select((x) => {
          return x.actor;
        }).ToArray();
      }
    }

    public Stage scene;
    [NonSerialized]
    protected ClipState state;
    public bool Started { get { return State == ClipState.Started; } }
    public bool Resolved { get { return State == ClipState.Resolved; } }

    [Inspect]
    [ReadOnly]
    public ClipState State {
      get { return state; }
      // Repaints the stage only when the value actually changes.
      set {
        if (state != value) {
          state = value;
          scene.Repaint();
        }
      }
    }

    public enum ClipOutput {
      Nothing,
      JumpToCheckpoint,
      JumpToRandomCheckpoint
    }

    [Inspect]
    public ClipOutput output;

    public bool IsJump() {
      return output == ClipOutput.JumpToCheckpoint;
    }

    [Inspect("IsJump")]
    [Restrict("ValidCheckpoint")]
    public StageCheckpoint jump;

    /// <summary>
    /// Offers only persistent checkpoints as jump targets.
    /// </summary>
    public System.Collections.IList ValidCheckpoint() {
      List<object> checkpoints = new List<object>();

      foreach (StageCheckpoint checkpoint in scene.Checkpoints)
        if (checkpoint.Persistant) checkpoints.Add(checkpoint);

      return checkpoints;
    }

    [Inspect]
    public float delay;

    [Inspect]
    public float length;

    [NonSerialized]
    public bool temporary = false;
    private float internalTimer = 0.0f;

    /// <summary>
    /// Falls back to DEFAULT_SIZE until the clip is linked to both checkpoints.
    /// </summary>
    public float Size {
      get {
        if (endCheckpoint == null || startCheckpoint == null)
          return DEFAULT_SIZE;
        return endCheckpoint.position - startCheckpoint.position;
      }
    }

    public enum ClipState {
      Disable,
      Started,
      Playing,
      Played,
      Post,
      Resolved
    }

    public virtual void Init() {
      State = ClipState.Disable;
      internalTimer = 0.0f;
    }

    public virtual void Enable() {
      State = ClipState.Started;
      internalTimer = delay;
    }

    public virtual void Stop() {
      State = ClipState.Disable;
      internalTimer = 0.0f;
    }

    public virtual void Run() {
      if (State == ClipState.Resolved) return;
      // The delay timer is checked before it is decremented, so the switch to Playing happens on
      // the Run after the timer reaches zero, or on the first Run when delay is 0. The timer then
      // restarts at 0 to measure length.
      if (State == ClipState.Started) {
        if (internalTimer <= 0.0f) {
          State = ClipState.Playing;
          internalTimer = 0.0f;
        } else
          internalTimer -= Time.deltaTime;
      }

      // Control falls through within the same call, so a clip whose Play returns true with length
      // 0 goes through Playing, Played, Post and Resolved in one Run. Length is timed from
      // entering Playing, so time spent waiting for Play counts toward it.
      if (State == ClipState.Playing || State == ClipState.Played) {
        internalTimer += Time.deltaTime;

        if (State == ClipState.Playing && Play())
          State = ClipState.Played;

        if (State == ClipState.Played)
          if (length == 0.0f || (length > 0.0f && internalTimer >= length)) {
            State = ClipState.Post;
            Post();
          }
      }

      // If Post jumped, it set the state to Disable, so this block is skipped and the clip does
      // not resolve.
      if (State == ClipState.Post) {
        internalTimer += Time.deltaTime;

        if (internalTimer >= length) {
          State = ClipState.Resolved;
        }

      }
    }

    protected abstract bool Play();

    protected void Post() {
      if (output == ClipOutput.JumpToCheckpoint && jump != null) {
        scene.JumpToCheckpoint(jump);
        State = ClipState.Disable;
      }
    }

    public abstract void Draw();

    public virtual void Copy() {
    }

    [NonSerialized]
    public bool dragged = false;

    [NonSerialized]
    public bool resizedLeft = false;

    [NonSerialized]
    public bool resizedRight = false;

    [NonSerialized]
    public float position;

    [NonSerialized]
    public float scale;

    [NonSerialized]
    public float scaleMin;

    [NonSerialized]
    public float scaleMax;

    [NonSerialized]
    public StageActor originActor;

    [NonSerialized]
    public StageTrack originTrack;

    /// <summary>
    /// Snaps and validates the span first, and returns false with nothing changed if another clip
    /// on the track is in the way. Otherwise it keeps the current length, unlinks the old
    /// checkpoints and links to checkpoints found or created at the new start and end. Pruning
    /// comes last, so an old checkpoint that is reused keeps this clip.
    /// </summary>
    public bool Move(float position) {
      float end = position + Size;
      scene.SnapClipPosition(this, position, Size, out position, out end);

      if (!scene.ValidClipPosition(track, this, position, end))
        return false;

      float size = StageClip.DEFAULT_SIZE;

      if (startCheckpoint != null && endCheckpoint != null) {
        size = endCheckpoint.position - startCheckpoint.position;
      }

      if (size <= 0.0f) size = StageClip.DEFAULT_SIZE;

      if (startCheckpoint != null) startCheckpoint.after.Remove(this);
      if (endCheckpoint != null) endCheckpoint.before.Remove(this);

      startCheckpoint = scene.CreateCheckpoint(position);
      startCheckpoint.after.Add(this);

      endCheckpoint = scene.CreateCheckpoint(position + size);
      endCheckpoint.before.Add(this);

      scene.CleanEmptyCheckpoint();
      return true;
    }

    public override string ToString() {
      return GetType().Name;
    }
  }
}
