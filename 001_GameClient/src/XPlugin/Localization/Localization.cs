using System;
using System.Globalization;

namespace XPlugin.Localization
{
    /// <summary>
    /// The current language. Init sets it and nothing else: whoever changes the language reloads
    /// the texts (LocalizedDict) and then raises OnChangeLanguage for the views to refresh.
    /// Until Init runs the language is English.
    /// </summary>
    public static class Localization
    {
        public static LanguageEnum Language { get; private set; } = LanguageEnum.en;

        /// <summary>
        /// Raised by the code that switches language, after the new texts are loaded.
        /// </summary>
        public static Action OnChangeLanguage;

        /// <summary>
        /// The device's UI language, or unkonwn when it is none of LanguageEnum.
        /// </summary>
        public static LanguageEnum SystemLang => FromCulture(CultureInfo.CurrentUICulture);

        public static void Init(LanguageEnum lang)
        {
            Language = lang == LanguageEnum.unkonwn ? LanguageEnum.en : lang;
        }

        /// <summary>
        /// The language's own name, as a language picker shows it.
        /// </summary>
        public static string GetLanguageBtnText(LanguageEnum lang)
        {
            switch (lang)
            {
                case LanguageEnum.zh: return "简体中文";
                case LanguageEnum.zht: return "繁體中文";
                case LanguageEnum.en: return "English";
                case LanguageEnum.fr: return "Français";
                case LanguageEnum.vi: return "Tiếng Việt";
                case LanguageEnum.jp: return "日本語";
                case LanguageEnum.ko: return "한국어";
                case LanguageEnum.de: return "Deutsch";
                case LanguageEnum.ru: return "Русский";
                case LanguageEnum.pt: return "Português";
                case LanguageEnum.es: return "Español";
                case LanguageEnum.it: return "Italiano";
                case LanguageEnum.nl: return "Nederlands";
                case LanguageEnum.th: return "ไทย";
                case LanguageEnum.tr: return "Türkçe";
                case LanguageEnum.pl: return "Polski";
                case LanguageEnum.ar: return "العربية";
                default: return lang.ToString();
            }
        }

        private static LanguageEnum FromCulture(CultureInfo culture)
        {
            if (culture == null || string.IsNullOrEmpty(culture.Name))
                return LanguageEnum.unkonwn;
            string name = culture.Name;
            switch (culture.TwoLetterISOLanguageName)
            {
                case "zh":
                    // zh-Hant, zh-TW, zh-HK and zh-MO are written in traditional characters.
                    return name.Contains("Hant") || name.EndsWith("TW") || name.EndsWith("HK") || name.EndsWith("MO")
                        ? LanguageEnum.zht
                        : LanguageEnum.zh;
                case "en": return LanguageEnum.en;
                case "fr": return LanguageEnum.fr;
                case "vi": return LanguageEnum.vi;
                case "ja": return LanguageEnum.jp;
                case "ko": return LanguageEnum.ko;
                case "de": return LanguageEnum.de;
                case "ru": return LanguageEnum.ru;
                case "pt": return LanguageEnum.pt;
                case "es": return LanguageEnum.es;
                case "it": return LanguageEnum.it;
                case "nl": return LanguageEnum.nl;
                case "th": return LanguageEnum.th;
                case "tr": return LanguageEnum.tr;
                case "pl": return LanguageEnum.pl;
                case "ar": return LanguageEnum.ar;
                default: return LanguageEnum.unkonwn;
            }
        }
    }
}
