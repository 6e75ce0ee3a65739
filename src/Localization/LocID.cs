/*
 * Serializable reference to one localized entry: the bundle that holds it and its id in that
 * bundle. Empty strings mean no reference.
 */
namespace Localization
{
  [System.Serializable]
  public class LocID
  {
    public string id = string.Empty;
    public string bundleID = string.Empty;
  }
}
