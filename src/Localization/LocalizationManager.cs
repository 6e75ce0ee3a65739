using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Bundles;
using Inspector;

namespace Localization
{

  [AdvancedInspector]
  public class LocalizationManager :
    Manager<LocalizationManager> {
    private const string KEY = "LOCALE";

    public const string PATH = "Localization/";
    public const string LOCALES = "SupportedLocales";
    public const string DEFAULT_LANGUAGE = "en";

    public static List<string> arabicLanguages = new List<string> { "ar" };

    /// <summary>
    /// A simple conversion table used to create a list of easy to read locaes.
    /// </summary>
    private static Dictionary<string, string> conversionTable = new Dictionary<string, string>() {
      { "Arabic", "ar" },
      { "Basque", "bs" },
      { "Belarusian", "be" },
      { "Bulgarian", "bg" },
      { "Catalan", "ca" },
      { "Chinese", "zh" },
      { "Chinese China", "zh_CN" },
      { "Chinese Taiwan", "zh_Hant_TW" },
      { "Chinese Hong Kong", "zh_Hant_HK" },
      { "Czech", "cs" },
      { "Danish", "da" },
      { "Dutch", "nl" },
      { "English", DEFAULT_LANGUAGE },
      { "English United States", "en_US" },
      { "English Australia", "en_AU" },
      { "English Canada", "en_CA" },
      { "English Hong Kong", "en_HK" },
      { "English Malaysia", "en_MY" },
      { "English Singapore", "en_SG" },
      { "English Great Britain", "en_GB" },
      { "Estonian", "et" },
      { "Finnish", "fi" },
      { "French", "fr" },
      { "French France", "fr_FR" },
      { "French Canada", "fr_CA" },
      { "German", "de" },
      { "German Germany", "de_DE" },
      { "Greek", "el" },
      { "Greek Greece", "el_GR" },
      { "Hebrew", "iw" },
      { "Hungarian", "hu" },
      { "Icelandic", "is" },
      { "Indonesian", "in" },
      { "Italian", "it" },
      { "Italian Italy", "it_IT" },
      { "Japanese", "ja" },
      { "Korean", "ko" },
      { "Korean Korea", "ko_KR" },
      { "Latvian", "lv" },
      { "Lithuanian", "lt" },
      { "Norwegian", "no" },
      { "Polish", "pl" },
      { "Polish Poland", "pl_PL" },
      { "Portuguese", "pt" },
      { "Portuguese Portugual", "pt_PT" },
      { "Portuguese Brazil", "pt_BR" },
      { "Romanian", "ro" },
      { "Russian", "ru" },
      { "Russian Russia", "ru_RU" },
      { "SerboCroatian", "sr" },
      { "Slovak", "sk" },
      { "Slovenian", "sl" },
      { "Spanish", "es" },
      { "Spanish Spain", "es_ES" },
      { "Spanish Mexico", "es_MX" },
      { "Swedish", "sv" },
      { "Thai", "th" },
      { "Turkish", "tr" },
      { "Turkish Turkey", "tr_TR" },
      { "Ukrainian", "uk" },
      { "Vietnamese", "vi" }
    };

    /// <summary>
    /// A simple conversion table for iphone language conversion.
    /// </summary>
    private static Dictionary<string, string> languageCodeTable = new Dictionary<string, string>() {
      { "fr", "fr_FR" }, { "es", "es_ES" },
      { "pt", "pt_PT" }, { "it", "it_IT" },
      { "de", "de_DE" }, { "zh_Hans", "zh_CN" },
      { "zh_Hant", "zh_Hant_HK" }, { "zh-Hant_HK", "zh_Hant_HK" },
      { "zh_HK", "zh_Hant_HK" }, { "ko", "ko_KR" },
      { "ru", "ru_RU" }, { "tr", "tr_TR" },
      { "el", "el_GR" }, { "pl", "pl_PL" },
      { "zh", "zh_CN" }, { "zh_TW", "zh_Hant_TW" }
    };

    private static Language language = null;
    private static string current;

    private static SystemLanguage currentSystemLanguage;
    [Inspect] public SystemLanguage systemLanguage = SystemLanguage.English;

    private static AssetBundle bundle = null;
    private static SupportedLocales supported;

    /// <summary>
    /// Occurs when a localization is loaded.
    /// </summary>
    public static event GenericEventHandler OnLocalizationLoaded;

    /// <summary>
    /// Gets the current langauge.
    /// </summary>
    public static string Language {
      get { return current; }
    }

    public static SystemLanguage CurrentSystemLanguage {
      get { return currentSystemLanguage; }
    }

    /// <summary>
    /// Gets the metadata associated with the current language.
    /// </summary>
    public static LocalizationMetadata Metadata {
      get { return language == null ? null : language.Metadata; }
    }

    /// <summary>
    /// Gets a value indicating whether a localization is loaded.
    /// </summary>
    public static bool Loaded {
      get { return (language != null); }
    }

    /// <summary>
    /// Gets a list of supported languages.
    /// </summary>
    public static string[] Locales {
      get { return supported == null ? new string[0] : supported.locales; }
    }

    /// <summary>
    /// Gets the locale name from the internal table.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string GetLocaleName(string name) {
      foreach (var locale in conversionTable) {
        if (string.Equals(locale.Value, name, System.StringComparison.CurrentCultureIgnoreCase))
          return locale.Key;
      }
      return string.Empty;
    }

    /// <summary>
    /// Gets the selected text from the current localization.
    /// </summary>
    /// <param name="bundleID">Bundle id.</param>
    /// <param name="id">Identifier.</param>
    /// <returns></returns>
    public static string GetText(string bundleID, string id) {
      if (language == null) return "Language Not Loaded";
      LocalizationBundle bundle;
      if (language.TryGetBundle(bundleID, out bundle)) {
        LocalizationPair pair;
        if (bundle.TryGetPair(id, out pair))
          return pair.Text;
        else
          return "Text Not Found";
      }
      return "Bundle Not Found";
    }

    /// <summary>
    /// Gets a texture from the current localization.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static Texture2D GetTexture(string bundleID, string id) {
      if (language == null) return null;
      LocalizationBundle bundle;
      LocalizationPair pair;
      // If the localization is found, return the appropriate texture.
      if (language.TryGetBundle(bundleID, out bundle)
          && bundle.TryGetPair(id, out pair))
        return pair.Texture;
      return null;
    }

    /// <summary>
    /// Attempts to get the localization bundle associated with the localization.  Useful for getting text.
    /// </summary>
    /// <param name="id"></param>
    /// <returns>LocalizationBundle if found, null otherwise.</returns>
    public static LocalizationBundle GetBundle(string bundleID) {
      if (language == null) return null;
      LocalizationBundle bundle;
      if (language.TryGetBundle(bundleID, out bundle)) return bundle;
      return null;
    }

    /// <summary>
    /// Gets a Localization Metadata object.
    /// </summary>
    /// <param name="bundleID"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    public static LocalizationMetadata GetMetadata(string bundleID, string id) {
      if (language == null) return null;
      LocalizationBundle bundle;
      LocalizationPair pair;
      if (language.TryGetBundle(bundleID, out bundle)
        && bundle.TryGetPair(id, out pair))
        return pair.Metadata;
      return null;
    }

#region Implementation
    void Start() {
      supported = Resources.Load<SupportedLocales>(PATH + LOCALES);
      AssetBundleDatabase.OnUpdated += RetrieveLocalizationBundle;
      Preference.OnProfileLoaded += Load;
    }

    /// <summary>
    /// Detects the current device locale and tries to load the appropriate localization.
    /// </summary>
    static void Load() {
      var lang = DEFAULT_LANGUAGE;
      var locale = string.Empty;
      var jc = new AndroidJavaClass("java/util/Locale");
      var js = jc.CallStatic<AndroidJavaObject>("getDefault");
      lang = js.Call<string>("getLanguage");
      lang = lang ?? DEFAULT_LANGUAGE;
      if (lang.Length <= 2) {
        locale = conversionTable.FirstOrDefault(x => x.Value == lang).Key;
      } else {
        locale = lang;
      }
      try {
        currentSystemLanguage = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), locale, true);
      } catch (System.ArgumentException) {
        currentSystemLanguage = SystemLanguage.Unknown;
      }
      Load(lang);
    }

    public static void Load(string name) {
      Language lang = null;
      // First, check if any loaded bundles have the requested localization.
      if (bundle != null) lang = bundle.LoadAsset(name, typeof(Language)) as Language;
      // Second, attempt to load from resources.
      if (lang == null) lang = Resources.Load(PATH + name) as Language;
      // Third, if the title has a language type specifier the code table does not know, remove the extension and load from resources.
      if (lang == null && name.Length > 2 && !languageCodeTable.ContainsKey(name)) {
        name = name.Substring(0, 2).ToLower();
        if (bundle != null) lang = bundle.LoadAsset(name, typeof(Language)) as Language;
        if (lang == null) lang = Resources.Load(PATH + name) as Language;
      }
      // Fourth, attempt language code conversion.
      if (lang == null && languageCodeTable.ContainsKey(name)) {
        name = languageCodeTable[name];
        if (bundle != null) lang = bundle.LoadAsset(name, typeof(Language)) as Language;
        if (lang == null) lang = Resources.Load(PATH + name) as Language;
      }
      // Finally, if we all else fails, attempt basic English.
      if (lang == null) {
        if (bundle != null) lang = bundle.LoadAsset(DEFAULT_LANGUAGE, typeof(Language)) as Language;
        if (lang == null) lang = Resources.Load(PATH + DEFAULT_LANGUAGE) as Language;
      }
      // If the language exists, save the values.
      if (lang != null) {
        current = lang.name;
        language = Object.Instantiate(lang);
      } else {
        language = ScriptableObject.CreateInstance<Language>();
        current = "None";
      }
      // Update the preference profile.
      Preference.ActiveProfile.SetValue(KEY, name);
      // Finally, notify other components that the localization manager has loaded.
      if (OnLocalizationLoaded != null)
        OnLocalizationLoaded();
    }

    void RetrieveLocalizationBundle() {
      var descriptors = AssetBundleDatabase.GetDescriptorsByType(AssetBundleType.Localization);
      if (descriptors != null && descriptors.Count == 1)
        bundle = AssetBundleDatabase.GetBundleByDescriptor(descriptors[0]);
      if (bundle != null) {
        supported = bundle.LoadAsset(LOCALES, typeof(SupportedLocales)) as SupportedLocales;
      }
      Load();
    }
#endregion

  }

}
