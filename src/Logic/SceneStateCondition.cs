/*
 * Condition that is met when the assigned stage's current State equals the selected SceneState.
 * When no stage is assigned it stays unmet.
 */
using Inspector;
using Stage;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Will play when playback is at a certain progress.
    /// </summary>
    [AdvancedInspector]
    [Descriptor(Name = "Scene State Condition")]
    [AddComponentMenu("")]
    public class SceneStateCondition : LogicCondition
    {
        [SerializeField]
        [Inspect]
        private Stage.Stage scene;

        [SerializeField]
        [Inspect]
        private SceneState state;

        public override bool Play()
        {
            if (scene == null)
            {
                return false;
            }

            // This is checked every time Play runs, so the condition becomes false again if the
            // stage moves past the state.
            return scene.State == state;
        }
    }
}
