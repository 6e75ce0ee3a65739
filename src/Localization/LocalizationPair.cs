using System;
using UnityEngine;
using Inspector;

namespace Localization
{
  /// <summary>
  /// Represents an core localization component.
  /// </summary>
  [System.Serializable]
  public sealed class LocalizationPair
  {
      [HideInInspector] [SerializeField] Texture2D texture;

      [HideInInspector] [SerializeField] LocalizationMetadata metadata;

      [HideInInspector] [SerializeField] string text = string.Empty;

      /// <summary>
      /// Initializes a new instance of the LocalizationPair class.
      /// </summary>
      /// <param name="text"></param>
      /// <param name="metadata"></param>
      public LocalizationPair(string text,
        LocalizationMetadata metadata)
      {
          this.text = text;
          this.metadata = metadata;
      }

      /// <summary>
      /// Initializes a new instance of the LocalizationPair class.
      /// </summary>
      public LocalizationPair(Texture2D texture,
        LocalizationMetadata metadata)
      {
          this.texture = texture;
          this.metadata = metadata;
      }

      /// <summary>
      /// Gets the text.
      /// </summary>
      [Inspect]
      public string Text {
        get { return text; }
      }

      /// <summary>
      /// Gets the texture.
      /// </summary>
      public Texture2D Texture {
        get { return texture; }
      }

      /// <summary>
      /// Gets the metadata.
      /// </summary>
      public LocalizationMetadata Metadata {
        get { return metadata; }
      }

      /// <summary>
      /// Sets the text.
      /// </summary>
      /// <param name="text"></param>
      public void SetText(string text)
      {
          this.text = text;
      }

      public void SetTexture(Texture2D texture)
      {
          this.texture = texture;
      }

      public override string ToString()
      {
          return text;
      }
  }

}
