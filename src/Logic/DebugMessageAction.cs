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
          return true;
      }
  }
}
