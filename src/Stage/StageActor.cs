/*
 * Groups the tracks of one LogicActor on the stage and forwards Enable and Disable to that actor
 * when one is assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using Inspector;
using Logic;

namespace Stage {
  [AdvancedInspector]
  public class StageActor : ComponentMonoBehaviour {
    public Stage scene;
    public const float HEIGHT = 18.0f;
    public const float LENGTH = 128.0f;

    [CreateDerived]
    [Inspect]
    public Logic.LogicActor actor;

    [NoPicker]
    [Collection(0, false)]
    [Inspect(InspectorLevel.Debug)]
    public List<StageTrack> tracks = new List<StageTrack>();

    public bool open = true;

    #region Properties

    /// <summary>
    /// Counts one for the actor plus one per track while open, and only one when closed: three
    /// tracks give 4 when open and 1 when closed. Stage.DeleteTrack relies on this value.
    /// </summary>
    public int TrackCount {
      get {
        if (open) return tracks.Count + 1;
        return 1;
      }
    }

    public void Enable() {
      if (actor != null)
        actor.Enable();
    }

    public void Disable() {
      if (actor != null)
        actor.Disable();
    }

    public GameObject Instance {
      get { return actor.Instance; }
      set { actor.Instance = value; }
    }

    #endregion

    #region Functions

    public override string ToString() {
      if (!string.IsNullOrEmpty(name))
        return name;

      return string.Empty;
    }

    #endregion
  }
}
