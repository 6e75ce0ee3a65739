/*
 * One language's localization asset: its metadata and its bundles of entries, found by bundle id.
 * The asset's name is the language code it was loaded under.
 */
using UnityEngine;

namespace Localization
{
  public class Language :
    ScriptableObject
  {
    [SerializeField] LocalizationMetadata metadata = new LocalizationMetadata();

    [SerializeField] LocalizationBundle[] bundles = new LocalizationBundle[0];

    /// <summary>
    /// Gets the metadata of this language.
    /// </summary>
    public LocalizationMetadata Metadata {
      get { return metadata; }
    }

    public bool TryGetBundle(string bundleID, out LocalizationBundle bundle)
    {
      for (int i = 0; i < bundles.Length; i++)
      {
        if (bundles[i].ID == bundleID)
        {
          bundle = bundles[i];
          return true;
        }
      }
      bundle = null;
      return false;
    }
  }
}
