/*
 * Logs the localized message at the severity chosen by type and resolves in one call.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Cameraman;
using Inspector;
using Localization;

namespace Logic
{
  [Descriptor(Name = "Debug Message")]
  [AdvancedInspector]
  [AddComponentMenu("")]
  public class DebugMessageAction :
    LogicAction
  {
      [SerializeField]
      [Inspect]
      TextID message;

      [SerializeField]
      [Inspect]
      DebugType type;

      public override bool Play()
      {
          // The message is printed through TextID's ToString, so it shows the localized text or
          // the temporary value with a marker suffix.
          if (type == DebugType.Error) Debug.LogError(message);
          else if (type == DebugType.Warning) Debug.LogWarning(message);
          else Debug.Log(message);
          return true;
      }
  }
}
