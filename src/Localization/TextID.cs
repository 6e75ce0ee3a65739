using UnityEngine;
using Localization;

namespace Localization
{

  /// <summary>
  /// Represents a localized text id.
  /// </summary>
  [System.Serializable]
  public sealed class TextID : LocID
  {
      public const string NO_ID = " *";
      public const string NO_LOC = " #";
      /// <summary>
      /// Get or sets a temporary value.
      /// </summary>
      public string temporary = string.Empty;

      /// <summary>
      /// Returns a string representation of this instance.
      /// </summary>
      /// <returns></returns>
      public override string ToString()
      {
          if (id != string.Empty) {
              var text = LocalizationManager.GetText(bundleID, id);
              if (text == string.Empty || text == "N/A")
                  return (temporary + NO_LOC);
              else
                  return text;
          }
          else
              return (temporary + NO_ID);
      }

      public static implicit operator string(TextID id)
      {
          return id.ToString();
      }
  }

}
