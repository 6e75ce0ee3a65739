/*
 * Logic action that does nothing and resolves on its first Play call.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Cameraman;
using Inspector;

namespace Logic
{
  [Descriptor(Name = "Empty Action")]
  [AddComponentMenu("")]
  public class EmptyAction :
    LogicAction
  {
      public override bool Play()
      {
          return true;
      }
  }
}
