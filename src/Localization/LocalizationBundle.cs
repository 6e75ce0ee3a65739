/*
 * A named group of localized entries of one language, keyed by entry id.
 */
using UnityEngine;
using Inspector;

namespace Localization
{
  [System.Serializable]
  public sealed class LocalizationBundle
  {
    [SerializeField] string id = string.Empty;

    [SerializeField] UDictionary<string, LocalizationPair> pairs = new UDictionary<string, LocalizationPair>();

    /// <summary>
    /// Gets the bundle id.
    /// </summary>
    public string ID {
      get { return id; }
    }

    /// <summary>
    /// Gets the entries by id.
    /// </summary>
    public UDictionary<string, LocalizationPair> Pairs {
      get { return pairs; }
    }

    public bool TryGetPair(string id, out LocalizationPair pair)
    {
      pair = pairs.ContainsKey(id) ? pairs[id] : null;
      return pair != null;
    }
  }
}
