/*
 * Sets the enabled property on every component of a chosen type found on the referenced
 * GameObjects, resolving in one call. The type is kept in a serialized wrapper and picked in the
 * inspector from the list ValidComponents builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Utils;
using Inspector;

namespace Logic
{
  [Descriptor(Name = "Enable Component")]
  [AddComponentMenu("")]
  [AdvancedInspector]
  public class EnableAction : LogicAction
  {
      [SerializeField]
      [Inspect]
      LogicReference[] targets;

      [SerializeField]
      [Inspect]
      bool activate = true;

      [SerializeField]
      TypeWrapper type = new TypeWrapper();

      /// <summary>
      /// Type reads and writes straight through the wrapper, so the inspector edits the serialized
      /// value.
      /// </summary>
      [Inspect]
      [Restrict("ValidComponents")]
      public System.Type Type {
          get { return type.Type; }
          set { type.Type = value; }
      }

      /// <summary>
      /// Scans every loaded assembly for concrete Component subclasses that expose an enabled
      /// property, sorted by name, to fill the Restrict list.
      /// </summary>
      public IList ValidComponents()
      {
          var components = new List<object>();
          var assemblies = AppDomain.CurrentDomain.GetAssemblies();
          foreach (Assembly assembly in assemblies) {
              Type[] types = assembly.GetTypes();
              foreach (Type type in types) {
                  PropertyInfo pi = type.GetProperty("enabled");
                  // Testing for an enabled property by reflection admits any component type that
                  // has one, not just subclasses of a single base class.
                  if (typeof(Component).IsAssignableFrom(type) &&
                          type != typeof(Component) && !type.IsAbstract &&
                          pi != null) {
                      components.Add(type);
                  }
              }
          }
          // Type.ToString gives the full name, so the list is ordered by namespace and then by
          // type name.
          components.Sort((object x, object y) =>
          {
              return string.Compare(x.ToString(), y.ToString());
          });
          return components;
      }

      public override bool Play()
      {
          for (var i = 0; i < targets.Length; i++) {
              var target = (GameObject)targets[i];
              if (target == null)
                  continue;
              // GetComponents also returns components whose types derive from the chosen type.
              var components = target.GetComponents(type.Type);
              foreach (var component in components) {
                  // The property is looked up on each component's runtime type and set by
                  // reflection, because the chosen type is only known at runtime.
                  PropertyInfo pi = component.GetType().GetProperty("enabled");
                  if (pi != null)
                      pi.SetValue(component, activate, null);
              }
          }
          return true;
      }
  }
}
