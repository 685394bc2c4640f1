// Replacement for the SmartLocalization plug-in: reads Resources/Localization/Language.<code>.txt
// (UTF-8, key=value lines) from the program's folder. English is loaded first; a code with no
// file is not supported. Not the plug-in's code.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SmartLocalization
{
	public class SmartCultureInfo
	{
		public string languageCode;
		public SmartCultureInfo(string languageCode) { this.languageCode = languageCode; }
	}

	public class LanguageManager
	{
		static LanguageManager instance;
		Dictionary<string, string> texts = new Dictionary<string, string>();

		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LanguageManager();
					instance.ChangeLanguage("en");
				}
				return instance;
			}
		}

		static string FileOf(string languageCode)
		{
			return Path.Combine(System.AppContext.BaseDirectory, "Resources", "Localization", "Language." + languageCode + ".txt");
		}

		public bool IsLanguageSupported(string languageCode)
		{
			return !string.IsNullOrEmpty(languageCode) && File.Exists(FileOf(languageCode));
		}

		/// <summary>Loads the language's texts; an unsupported code leaves the language as it is.</summary>
		public void ChangeLanguage(string languageCode)
		{
			if (!IsLanguageSupported(languageCode)) return;
			Dictionary<string, string> loaded = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(FileOf(languageCode)))
			{
				int eq = line.IndexOf('=');
				if (eq > 0) loaded[line.Substring(0, eq)] = line.Substring(eq + 1);
			}
			texts = loaded;
		}

		/// <summary>The text of the key in the current language, or null if it has none.</summary>
		public string GetTextValue(string key)
		{
			return texts.TryGetValue(key, out string text) ? text : null;
		}

		/// <summary>The language of the current UI culture.</summary>
		public SmartCultureInfo GetSupportedSystemLanguage()
		{
			return new SmartCultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
		}
	}
}
