/*
 * Hands the main camera's CameraBehaviour to the configured transition context and resolves at
 * once, even when no main camera or CameraBehaviour is present.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Cameraman;
using Inspector;

namespace Logic
{
  [Descriptor(Name = "Camera Transition")]
  [AddComponentMenu("")]
  [AdvancedInspector]
  public class CameraTransitionAction :
    LogicAction
  {
      [SerializeField] [Inspect] [DisplayAsParent] CameraTransitionContext context;

      public override bool Play()
      {
          if (Camera.main == null)
              return true;
          var camera = Camera.main.GetComponent<CameraBehaviour>();
          if (camera == null)
              return true;
          context.Transition(camera);
          return true;
      }

      /// <summary>
      /// Copy is passed on to the context, which holds the transition settings.
      /// </summary>
      public override void Copy()
      {
          context.Copy();
      }
  }
}
