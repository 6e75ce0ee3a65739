/*
 * A localized texture id: the texture twin of TextID.
 */
using UnityEngine;

namespace Localization
{
  [System.Serializable]
  public sealed class TextureID : LocID
  {
      public static implicit operator Texture2D(TextureID id)
      {
          return LocalizationManager.GetTexture(id.bundleID, id.id);
      }
  }
}
