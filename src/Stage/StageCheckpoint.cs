/*
 * Marks a point on the timeline where clips end (before) and begin (after), and runs the outgoing
 * clips once it is unblocked. The Stage moves it through Disabled, Started, Playing and Resolved
 * with Enable, Startup and Run, and resets it with Stop or Disable.
 */
using System;
using System.Collections.Generic;
using Inspector;
using UnityEngine;

namespace Stage {
  [AdvancedInspector]
  public class StageCheckpoint : ComponentMonoBehaviour {
    public const float SIZE = 10.0f;

    [Inspect]
    public string Name {
      get { return name; }
      // The origin is always named Start. Giving any other checkpoint a non-empty name also makes
      // it persistent.
      set {
        if (scene.Origin == this) {
          name = "Start";
          return;
        }

        name = value;

        if (name != string.Empty)
          Persistant = true;
      }
    }

    [SerializeField]
    private string name = string.Empty;

    [SerializeField]
    private bool persistant;

    [Inspect]
    [Descriptor(Description = "A persistant checkpoint is use for jump and will remain even if no clip is connected to it.")]
    public bool Persistant {
      get { return persistant; }
      // Clearing the flag empties the name, which does not set the flag again because only a
      // non-empty name does. The stage then prunes, which can destroy this checkpoint if no clip
      // links to it.
      set {
        if (scene.Origin == this) {
          persistant = true;
          return;
        }

        persistant = value;

        if (!persistant) {
          Name = string.Empty;
          scene.CleanEmptyCheckpoint();
        }
      }
    }

    public float position;

    public Stage scene;

    [NonSerialized]
    public int index = -1;

    [NonSerialized]
    private CheckpointState state;
    [Inspect]
    public CheckpointState State { get { return state; } }

    public enum CheckpointState {
      Disabled,
      Started,
      Playing,
      Resolved
    }

    [Collection(0, false)]
    [NoPicker]
    [Inspect(InspectorLevel.Debug)]
    public List<StageClip> before = new List<StageClip>(new StageClip[] { });

    [NoPicker]
    [Collection(0, false)]
    [Inspect(InspectorLevel.Debug)]
    public List<StageClip> after = new List<StageClip>(new StageClip[] { });

    /// <summary>
    /// A checkpoint may start only when every incoming clip is resolved or disabled and the
    /// previous checkpoint is playing or resolved. The origin has no previous checkpoint, so it is
    /// always blocked and is started only by Stage.Play or a jump.
    /// </summary>
    public bool Blocked {
      get {
        for (int i = 0; i < before.Count; i++) {
          StageClip clip = before[i];

          if (clip.State != StageClip.ClipState.Resolved &&
              clip.State != StageClip.ClipState.Disable)
            return true;
        }

        StageCheckpoint prevCheckpoint = scene.PreviousCheckpoint(this);
        if (prevCheckpoint == null) return true;
        if (prevCheckpoint != null &&
            prevCheckpoint.State != CheckpointState.Resolved &&
            prevCheckpoint.State != CheckpointState.Playing) return true;

        return false;
      }
    }

    [NonSerialized]
    public bool dragged = false;

    public void Disable() {
      foreach (StageClip clip in after) {
        clip.Stop();
      }

      state = CheckpointState.Disabled;
    }

    public void Enable() {
      foreach (StageClip clip in after) {
        clip.Init();
      }

      state = CheckpointState.Disabled;
    }

    /// <summary>
    /// Clips that are already Started are left alone, so their delay countdown does not restart.
    /// </summary>
    public void Startup() {
      foreach (StageClip clip in after) {
        if (!clip.Started) clip.Enable();
      }

      state = CheckpointState.Started;
    }

    /// <summary>
    /// Unlike Disable, this stops the incoming clips rather than the outgoing ones.
    /// </summary>
    public void Stop() {
      foreach (StageClip clip in before)
        clip.Stop();

      state = CheckpointState.Disabled;
    }

    /// <summary>
    /// Becomes Resolved on the Run in which every outgoing clip is resolved, which is the first Run
    /// when there are no outgoing clips.
    /// </summary>
    public void Run() {
      state = CheckpointState.Playing;
      bool fullResolve = true;
      for (int i = 0; i < after.Count; i++) {
        StageClip clip = after[i];

        if (!clip.Resolved) clip.Run();

        if (!clip.Resolved) fullResolve = false;
      }

      if (fullResolve) state = CheckpointState.Resolved;
    }

    public void Draw() {
      for (int i = 0; i < after.Count; i++) {
        StageClip clip = after[i];

        if (!clip.Resolved) clip.Draw();
      }
    }

    public override string ToString() {
      if (!Persistant) return "Unnamed Checkpoint";
      return Name;
    }
  }
}
