/*
 * Runs and edits a timeline of actors, tracks and clips, where each clip spans two checkpoints
 * that are kept sorted by position, and every part is a component on this GameObject. Play enables
 * actors and checkpoints and starts the first one. Each Update then walks the checkpoints in
 * order, starting those no longer blocked and running started ones, until every checkpoint is
 * disabled or resolved; the stage then stops, reports resolution and may restart. The editing
 * methods add and destroy these components, keep the checkpoint list sorted, and prune checkpoints
 * that have no clips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Inspector;
using UnityEngine;

namespace Stage {
  public class Stage : MonoBehaviour {
    private const float SNAP = 14.0f;

    [SerializeField]
    private bool autoPlay = false;

    [SerializeField]
    private bool restart = false;

    [Inspect(InspectorLevel.Advanced)]
    [ReadOnly]
    private SceneState state;

    /// <summary>
    /// Set by JumpToCheckpoint during a checkpoint's Run. Update uses it to stop its walk for that
    /// frame and to skip the resolution check once.
    /// </summary>
    private bool jumped = false;

    [SerializeField]
    private string name = string.Empty;

    public string Name {
      get { return name; }
    }

    [SerializeField]
    [HideInInspector]
    private List<StageActor> actors = new List<StageActor>();

    [HideInInspector]
    [SerializeField]
    private List<StageCheckpoint> checkpoints = new List<StageCheckpoint>();

    public float scale = 1.0f;

    public event SenderEventHandler OnPlay;
    public event SenderEventHandler OnPause;
    public event SenderEventHandler OnStop;
    public event SenderEventHandler OnResolve;
    public event SenderEventHandler OnRestart;
    public event SenderEventHandler OnEditorUpdated;

    public SceneState State {
      get { return state; }
    }

    [Collection(0, false)]
    [NoPicker]
    [Inspect(InspectorLevel.Debug)]
    public StageActor[] Actors {
      get { return actors.ToArray(); }
    }

    /// <summary>
    /// Sums each actor's TrackCount, so an open actor with two tracks and a closed actor give 3 + 1
    /// = 4.
    /// </summary>
    public int TrackCount {
      get {
        int trackCount = 0;

        for (int i = 0; i < actors.Count; i++) {
          trackCount += actors[i].TrackCount;
        }

        return trackCount;
      }
    }

    [Inspect(InspectorLevel.Debug)]
    [Collection(0, false)]
    [NoPicker]
    public StageCheckpoint[] Checkpoints {
      get { return checkpoints.ToArray(); }
    }

    public StageCheckpoint Origin {
      get {
        if (checkpoints.Count == 0) return null;

        return checkpoints[0];
      }
    }

    /// <summary>
    /// The snapping distance shrinks as scale grows: scale 2 gives 7 and scale 0.5 gives 28.
    /// </summary>
    public float Snap {
      get { return (1 / scale) * SNAP; }
    }

    public void Repaint() {
      if (OnEditorUpdated != null)
        OnEditorUpdated(this);
    }

    #region Play / Pause / Stop

    /// <summary>
    /// Does nothing while already playing or when there are no checkpoints. Resuming from Pause
    /// keeps every clip's progress. From Stop or Resolved it re-enables actors and checkpoints,
    /// numbers the checkpoints by list position and starts the origin, which Update never starts
    /// because the origin is always blocked.
    /// </summary>
    public void Play() {
      if (state == SceneState.Play) return;
      if (checkpoints.Count == 0) return;

      if (state != SceneState.Pause) {
        for (int i = 0; i < actors.Count; i++) {
          actors[i].Enable();
        }

        for (int i = 0; i < checkpoints.Count; i++) {
          checkpoints[i].Enable();
          checkpoints[i].index = i;
        }

        Origin.Startup();
      }

      state = SceneState.Play;
      if (OnPlay != null)
        OnPlay(this);

      Repaint();
    }

    /// <summary>
    /// Only the state changes. Update skips all work while not playing, so clip timers freeze until
    /// Play is called.
    /// </summary>
    public void Pause() {
      state = SceneState.Pause;

      if (OnPause != null)
        OnPause(this);
    }

    public void Stop() {
      state = SceneState.Stop;

      for (int i = 0; i < actors.Count; i++) {
        actors[i].Disable();
      }

      for (int i = 0; i < checkpoints.Count; i++) {
        checkpoints[i].Disable();
      }

      if (OnStop != null)
        OnStop(this);

      Repaint();
    }

    #endregion

    #region Unity events

    private void OnDrawGizmos() {
      Gizmos.DrawIcon(transform.position, "Stage Icon.png", true);
    }

    void Start() {
      if (autoPlay) Play();
    }

    /// <summary>
    /// The walk is in list order, so a checkpoint whose predecessor turned Playing earlier in the
    /// same pass can already start this frame.
    /// </summary>
    private void Update() {
      if (state != SceneState.Play)
        return;

      for (int i = 0; i < checkpoints.Count; i++) {
        StageCheckpoint checkpoint = checkpoints[i];

        if (checkpoint.State == StageCheckpoint.CheckpointState.Resolved)
          continue;

        if (!checkpoint.Blocked && checkpoint.State == StageCheckpoint.CheckpointState.Disabled)
          checkpoint.Startup();

        if (checkpoint.State == StageCheckpoint.CheckpointState.Playing ||
            checkpoint.State == StageCheckpoint.CheckpointState.Started)
          checkpoint.Run();

        // A clip's Post may have jumped inside Run, and the jump has already reset every
        // checkpoint, so the walk stops here.
        if (jumped)
          break;
      }

      // Disabled counts as finished here, so checkpoints that never started, such as ones skipped
      // by a jump, do not hold the stage open.
      bool fullResolved = true;

      for (int i = 0; i < checkpoints.Count; i++) {
        StageCheckpoint checkpoint = checkpoints[i];

        if (checkpoint.State != StageCheckpoint.CheckpointState.Disabled &&
            checkpoint.State != StageCheckpoint.CheckpointState.Resolved)
          fullResolved = false;
      }

      // After a jump the stage is never treated as finished in the same frame, and the flag is
      // cleared for the next Update.
      if (jumped) {
        fullResolved = false;
        jumped = false;
      }

      // Stop sets the state to Stop, which is then overwritten with Resolved. With restart set,
      // Play takes the full re-enable path because the state is neither Play nor Pause.
      if (fullResolved) {
        Stop();
        state = SceneState.Resolved;

        if (OnResolve != null)
          OnResolve(this);

        if (restart) {
          if (OnRestart != null)
            OnRestart(this);

          Play();
        }
      }
    }

    /// <summary>
    /// Draws only while autoPlay is set, and only checkpoints that are currently Playing; those
    /// draw their unresolved outgoing clips.
    /// </summary>
    void OnGUI() {
      if (!autoPlay) return;

      for (int i = 0; i < checkpoints.Count; i++) {
        StageCheckpoint checkpoint = checkpoints[i];

        if (checkpoint.State != StageCheckpoint.CheckpointState.Playing)
          continue;

        checkpoint.Draw();
      }
    }

    #endregion

    #region Utilities

    #region Checkpoints

    /// <summary>
    /// Checkpoints of another stage are ignored. Stopping every checkpoint stops all clips that end
    /// at one and leaves every checkpoint Disabled. Only the target is then started, and its
    /// successors start normally once it is playing.
    /// </summary>
    public void JumpToCheckpoint(StageCheckpoint checkpoint) {
      if (!checkpoints.Contains(checkpoint)) return;

      for (int i = 0; i < checkpoints.Count; i++)
        checkpoints[i].Stop();

      jumped = true;
      checkpoint.Startup();
    }

    /// <summary>
    /// Returns the first checkpoint that is strictly closer than Snap: with Snap 14, a checkpoint
    /// at 100 matches 110 but not 114.
    /// </summary>
    public StageCheckpoint FindCheckpoint(float position) {
      for (int i = 0; i < checkpoints.Count; i++) {
        StageCheckpoint checkpoint = checkpoints[i];

        if (Mathf.Abs(checkpoint.position - position) < Snap)
          return checkpoint;
      }

      return null;
    }

    /// <summary>
    /// Returns an existing checkpoint within Snap instead of adding one, so a clip lands on that
    /// checkpoint's position rather than the requested one. A new checkpoint is added to the list,
    /// and the list is re-sorted so that Origin and the neighbour lookups stay correct.
    /// </summary>
    public StageCheckpoint CreateCheckpoint(float position) {
      StageCheckpoint rtn = FindCheckpoint(position);

      if (rtn != null) return rtn;

      rtn = gameObject.AddComponent<StageCheckpoint>();
      rtn.position = position;
      rtn.scene = this;

      rtn.Owner = this;
      checkpoints.Add(rtn);
      OrderCheckpoint();
      return rtn;
    }

    public StageCheckpoint PreviousCheckpoint(StageCheckpoint checkpoint) {
      int index = checkpoints.IndexOf(checkpoint);

      if (index == 0) return null;

      return checkpoints[index - 1];
    }

    public StageCheckpoint NextCheckpoint(StageCheckpoint checkpoint) {
      int index = checkpoints.IndexOf(checkpoint);

      if (index == checkpoints.Count - 1) return null;

      return checkpoints[index + 1];
    }

    /// <summary>
    /// Walks back from the clip's start checkpoint through earlier checkpoints and returns the
    /// first clip on the same track that ends at one of them, which is the nearest earlier clip on
    /// that track.
    /// </summary>
    public StageClip PreviousClip(StageClip clip) {
      for (StageCheckpoint end = clip.startCheckpoint; end != null; end = PreviousCheckpoint(end)) {
        for (int i = 0; i < end.before.Count; i++) {
          StageClip neighbor = end.before[i];

          if (neighbor.track == clip.track) return neighbor;
        }
      }

      return null;
    }

    public StageClip NextClip(StageClip clip) {
      for (StageCheckpoint start = clip.endCheckpoint; start != null; start = NextCheckpoint(start)) {
        for (int i = 0; i < start.after.Count; i++) {
          StageClip neighbor = start.after[i];

          if (neighbor.track == clip.track) return neighbor;
        }
      }

      return null;
    }

    /// <summary>
    /// Iterates backwards so that removing an entry does not skip the next one. The origin and
    /// persistent checkpoints are kept even when they are empty.
    /// </summary>
    public void CleanEmptyCheckpoint() {
      for (int i = checkpoints.Count - 1; i >= 0; i--) {
        StageCheckpoint checkpoint = checkpoints[i];

        if (checkpoint == Origin || checkpoint.Persistant)
          continue;

        // Drops links to clips that are null, destroyed or no longer ending here, so stale entries
        // left by a move do not keep the checkpoint alive. The after list is pruned the same way
        // against startCheckpoint.
        for (int j = checkpoint.before.Count - 1; j >= 0; j--) {
          if (checkpoint.before[j] == null ||
              !checkpoint.before[j] ||
              checkpoint.before[j].endCheckpoint != checkpoint) {
            checkpoint.before.RemoveAt(j);
          }
        }

        for (int j = checkpoint.after.Count - 1; j >= 0; j--) {
          if (checkpoint.after[j] == null ||
              !checkpoint.after[j] ||
              checkpoint.after[j].startCheckpoint != checkpoint) {
            checkpoint.after.RemoveAt(j);
          }
        }

        if (checkpoint.before.Count == 0 && checkpoint.after.Count == 0) {
          checkpoints.Remove(checkpoint);
          DestroyImmediate(checkpoint);
        }
      }

      OrderCheckpoint();
    }

    public void OrderCheckpoint() {
      checkpoints.Sort(CompareCheckpoint);
    }

    private int CompareCheckpoint(StageCheckpoint x, StageCheckpoint y) {
      if (x.position > y.position) return 1;
      if (x.position < y.position) return -1;
      return 0;
    }
    #endregion

    #region Actors

    public StageActor CreateActor() {
      StageActor rtn = gameObject.AddComponent<StageActor>();
      rtn.scene = this;
      rtn.Owner = this;
      CreateTrack(rtn);
      actors.Add(rtn);
      Repaint();
      return rtn;
    }

    /// <summary>
    /// Refuses actors of another stage and the last remaining actor. Tracks are deleted with
    /// withActor set, so the minimum-track rule in DeleteTrack does not stop them.
    /// </summary>
    public void DeleteActor(StageActor actor) {
      if (actor.scene != this || actors.Count == 1) return;

      for (int i = actor.tracks.Count - 1; i >= 0; i--)
        DeleteTrack(actor.tracks[i], true);

      actors.Remove(actor);
      DestroyImmediate(actor);

      Repaint();
    }

    #endregion

    #region Tracks

    public StageTrack CreateTrack(StageActor actor) {
      StageTrack rtn = gameObject.AddComponent<StageTrack>();
      rtn.actor = actor;
      rtn.scene = this;
      rtn.Owner = actor;

      actor.tracks.Add(rtn);
      actor.open = true;

      Repaint();
      return rtn;
    }

    /// <summary>
    /// Outside actor deletion, a track is kept when its actor's TrackCount is 2 or less, which
    /// covers an open actor with one track and any closed actor. The track's clips are deleted back
    /// to front before the component is destroyed.
    /// </summary>
    public void DeleteTrack(StageTrack track, bool withActor = false) {
      if (!withActor && track.actor.TrackCount <= 2)
        return;

      if (track.scene != this) return;

      for (int i = track.clips.Count - 1; i >= 0; i--)
        DeleteClip(track.clips[i]);

      track.actor.tracks.Remove(track);

      DestroyImmediate(track);
      Repaint();
    }

    #endregion

    #region Clips

    /// <summary>
    /// Duplicates an action or condition clip onto this GameObject and gives the copy logic from
    /// the source's Instantiate, with the new clip passed in. Returns null for a null clip, a clip
    /// without logic, or any other subclass. The copy takes the source's checkpoints, track, actor
    /// and scene, but here it is added only to the track's clip list.
    /// </summary>
    public StageClip InstanciateClip(StageClip clip) {
      if (clip == null) return null;
      StageClip rtn = null;

      if (clip is ActionClip) {
        ActionClip otherClip = clip as ActionClip;
        if (otherClip.action == null) return null;

        rtn = gameObject.AddComponent<ActionClip>();
        rtn.Owner = clip.track;
        (rtn as ActionClip).action = otherClip.action.Instantiate(rtn) as Logic.LogicAction;
      }

      if (clip is ConditionClip) {
        ConditionClip otherClip = clip as ConditionClip;
        if (otherClip.condition == null) return null;

        rtn = gameObject.AddComponent<ConditionClip>();
        rtn.Owner = clip.track;

        (rtn as ConditionClip).condition = otherClip.condition.Instantiate(rtn) as Logic.LogicCondition;
      }

      if (rtn == null) return null;

      rtn.endCheckpoint = clip.endCheckpoint;
      rtn.startCheckpoint = clip.startCheckpoint;
      rtn.track = clip.track;
      rtn.sceneActor = clip.sceneActor;
      rtn.scene = clip.scene;

      clip.track.clips.Add(rtn);

      return rtn;
    }

    public T CreateClip<T>(StageTrack track, float position)
        where T : StageClip {
      return (T)CreateClip(typeof(T), track, position);
    }

    public StageClip CreateClip(Type type, StageTrack track, float position) {
      return CreateClip(type, track, position, false);
    }

    /// <summary>
    /// A negative position is clamped to 0, and unless ignorePosition is set, the default span must
    /// be free: -5 becomes 0, and the span 0 to 75 is checked. A LogicAction type gets an
    /// ActionClip, a LogicCondition type gets a ConditionClip, and any other type returns null.
    /// </summary>
    public StageClip CreateClip(Type type, StageTrack track, float position, bool ignorePosition) {
      if (type == null)
        return null;

      if (position < 0)
        position = 0;

      if (!ignorePosition && !ValidClipPosition(track, null, position, position + StageClip.DEFAULT_SIZE))
        return null;

      StageClip rtn = null;

      if (typeof(Logic.LogicAction).IsAssignableFrom(type)) {
        Logic.LogicAction action = gameObject.AddComponent(type) as Logic.LogicAction;
        ActionClip sceneAction = gameObject.AddComponent<ActionClip>();
        sceneAction.action = action;

        action.Owner = sceneAction;

        rtn = sceneAction;
      } else if (typeof(Logic.LogicCondition).IsAssignableFrom(type)) {
        Logic.LogicCondition condition = gameObject.AddComponent(type) as Logic.LogicCondition;
        ConditionClip sceneCondition = gameObject.AddComponent<ConditionClip>();
        sceneCondition.condition = condition;

        condition.Owner = sceneCondition;

        rtn = sceneCondition;
      }

      if (rtn == null) return null;

      rtn.scene = this;
      rtn.Owner = track;
      rtn.sceneActor = track.actor;

      rtn.track = track;

      // Move places the clip on checkpoints that are found or created. Its size here is
      // DEFAULT_SIZE because no checkpoints are linked yet.
      rtn.Move(position);

      track.clips.Add(rtn);

      OrderCheckpoint();
      Repaint();

      return rtn;
    }

    /// <summary>
    /// Ignores clips of another stage or clips whose actor is not listed here. The clip is unlinked
    /// before pruning, so a checkpoint it alone kept alive can be removed.
    /// </summary>
    public void DeleteClip(StageClip clip) {
      if (clip.scene != this || !actors.Contains(clip.sceneActor)) return;

      clip.track.clips.Remove(clip);

      clip.startCheckpoint.after.Remove(clip);
      clip.endCheckpoint.before.Remove(clip);

      clip.Erase();

      CleanEmptyCheckpoint();
      Repaint();
    }

    #endregion

    /// <summary>
    /// Repairs serialized data: it drops destroyed checkpoints, actors and tracks, and ensures at
    /// least one checkpoint, one actor and one track per actor. An empty stage gets a persistent
    /// origin at 0 named Start.
    /// </summary>
    public void CheckIntegrity() {
      if (name == string.Empty)
        name = "Unnamed Scene";

      for (int i = checkpoints.Count - 1; i >= 0; i--) {
        if (checkpoints[i] == null) {
          checkpoints.RemoveAt(i);
        }
      }

      if (checkpoints.Count == 0) {
        CreateCheckpoint(0);
        checkpoints[0].Name = "Start";
        checkpoints[0].Persistant = true;
      }

      for (int i = actors.Count - 1; i >= 0; i--) {
        if (actors[i] == null) {
          actors.RemoveAt(i);
        } else {
          for (int j = actors[i].tracks.Count - 1; j >= 0; j--) {
            if (actors[i].tracks[j] == null) {
              actors[i].tracks.RemoveAt(j);
            }
          }

          if (actors[i].tracks.Count == 0) {
            CreateTrack(actors[i]);
          }
        }
      }

      if (actors.Count == 0) {
        CreateActor();
      }

      OrderCheckpoint();
    }

    #region Validator

    /// <summary>
    /// The origin can never move. A last checkpoint must be more than Snap from its previous one,
    /// and a middle one at least Snap from both neighbours, by absolute distance. With Snap 14,
    /// previous 100 and next 200, the position 114 is valid for a middle checkpoint but not for a
    /// last one.
    /// </summary>
    public bool ValidCheckpointPosition(StageCheckpoint checkpoint, float position) {
      if (!checkpoints.Contains(checkpoint))
        return false;

      int index = checkpoints.IndexOf(checkpoint);
      if (index == 0) return false;

      StageCheckpoint previous = checkpoints[index - 1];

      if (index == checkpoints.Count - 1)
        return Mathf.Abs(position - previous.position) > Snap;

      StageCheckpoint next = checkpoints[index + 1];

      if (Mathf.Abs(previous.position - position) < Snap ||
          Mathf.Abs(next.position - position) < Snap)
        return false;

      return true;
    }

    /// <summary>
    /// Another clip blocks the span if its start or end lies strictly inside the span, or if it
    /// encloses the span. Against a clip at 100 to 175, the span 175 to 250 only touches it and is
    /// valid, while 100 to 175 is enclosed and rejected. The moving clip is skipped so it never
    /// collides with itself.
    /// </summary>
    public bool ValidClipPosition(StageTrack track, StageClip moving, float position, float end) {
      if (position < 0) return false;

      for (int i = 0; i < track.clips.Count; i++) {
        StageClip clip = track.clips[i];

        if (clip == moving) continue;

        if (clip.startCheckpoint.position > position &&
            clip.startCheckpoint.position < end)
          return false;

        if (clip.endCheckpoint.position > position &&
            clip.endCheckpoint.position < end)
          return false;

        if (position >= clip.startCheckpoint.position && end <= clip.endCheckpoint.position)
          return false;
      }

      return true;
    }

    /// <summary>
    /// Shifts the checkpoint and every later one by move, which keeps their order and spacing. The
    /// origin is never moved.
    /// </summary>
    public void MoveCheckpoint(StageCheckpoint checkpoint, float move) {
      int index = checkpoints.IndexOf(checkpoint);
      if (index == 0) return;

      for (int i = index; i < checkpoints.Count; i++)
        checkpoints[i].position += move;
    }

    /// <summary>
    /// Start and end snap independently to any checkpoint within Snap, and the last match in list
    /// order wins, so the length can change. With checkpoints at 0 and 100, position 5 and length
    /// 90 give 0 and 100.
    /// </summary>
    public void SnapClipPosition(StageClip clip, float position, float length, out float snappedPosition, out float snappedEnd) {
      float end = position + length;
      snappedPosition = position;
      snappedEnd = end;

      for (int i = 0; i < checkpoints.Count; i++) {
        if (Mathf.Abs(position - checkpoints[i].position) < Snap) {
          snappedPosition = checkpoints[i].position;
        }

        if (Mathf.Abs(end - checkpoints[i].position) < Snap) {
          snappedEnd = checkpoints[i].position;
        }
      }
    }
    #endregion
    #endregion
  }
}
