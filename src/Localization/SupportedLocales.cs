/*
 * Asset listing locale names; LocalizationManager loads it from resources or from a localization
 * bundle and exposes it as Locales.
 */
using UnityEngine;

namespace Localization
{
  public class SupportedLocales :
    ScriptableObject
  {

    public string[] locales;

  }
}
