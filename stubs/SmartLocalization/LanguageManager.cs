// Stand-in for SmartLocalization's language manager: reads one .resx file per language code from the Localization folder next to the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private static LanguageManager _instance;

        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LanguageManager();
                return _instance;
            }
        }

        public static bool HasInstance
        {
            get { return _instance != null; }
        }

        /// <summary>Raised after each ChangeLanguage that loaded a language file.</summary>
        public event Action<LanguageManager> OnChangeLanguage;

        /// <summary>Folder holding the language files.</summary>
        public static string LanguageFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Localization"); }
        }

        /// <summary>English name of the process's UI language, without region (e.g. "English").</summary>
        public string GetSystemLanguageEnglishName()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            if (string.IsNullOrEmpty(culture.Name))
                return "English";
            if (!culture.IsNeutralCulture && !string.IsNullOrEmpty(culture.Parent.Name))
                culture = culture.Parent;
            return culture.EnglishName;
        }

        /// <summary>One entry per language file found, in name order.</summary>
        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            var languages = new List<SmartCultureInfo>();
            if (!Directory.Exists(LanguageFolder))
                return languages;

            foreach (string file in Directory.GetFiles(LanguageFolder, "*.resx").OrderBy(f => f, StringComparer.Ordinal))
            {
                string code = Path.GetFileNameWithoutExtension(file);
                string englishName = code;
                try
                {
                    englishName = new CultureInfo(code).EnglishName;
                }
                catch (CultureNotFoundException)
                {
                }
                languages.Add(new SmartCultureInfo(code, englishName));
            }
            return languages;
        }

        public void ChangeLanguage(SmartCultureInfo cultureInfo)
        {
            ChangeLanguage(cultureInfo.languageCode);
        }

        /// <summary>Loads the language code's .resx file and raises OnChangeLanguage; logs an error if the file is missing.</summary>
        public void ChangeLanguage(string languageCode)
        {
            string path = Path.Combine(LanguageFolder, languageCode + ".resx");
            if (!File.Exists(path))
            {
                Debug.LogError("LanguageManager: no language file " + path);
                return;
            }

            _texts.Clear();
            foreach (XElement data in XDocument.Load(path).Root.Elements("data"))
            {
                XAttribute name = data.Attribute("name");
                XElement value = data.Element("value");
                if (name != null && value != null && data.Attribute("type") == null)
                    _texts[name.Value] = value.Value;
            }

            if (OnChangeLanguage != null)
                OnChangeLanguage(this);
        }

        /// <summary>The text of the key in the loaded language; "" for a missing key.</summary>
        public string GetTextValue(string key)
        {
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : "";
        }
    }
}
