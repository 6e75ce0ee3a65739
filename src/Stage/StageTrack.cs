/*
 * Holds the clips of one lane of a StageActor, with references back to that actor and to its
 * Stage.
 */
using System;
using System.Collections.Generic;
using Inspector;
using Logic;
using UnityEngine;

namespace Stage {
  [AdvancedInspector]
  public class StageTrack : ComponentMonoBehaviour {
    public StageActor actor;
    public Stage scene;

    [Inspect(InspectorLevel.Debug)]
    public List<StageClip> clips = new List<StageClip>(new StageClip[] { });

    [NonSerialized]
    public bool hovered = false;
  }
}
