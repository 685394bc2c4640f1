/*
 * Fetches a localized string by key and reshapes it with ArabicFixer when the saved "language"
 * preference is "ar" or "fa".
 */
using SmartLocalization;
using UnityEngine;

public static class LanguageHelper
{
    public static string GetTextValue(string s)
    {
        string text = LanguageManager.Instance.GetTextValue(s);
        // Any other saved language code returns the looked-up text unchanged.
        if (PlayerPrefs.GetString("language").Equals("ar") || PlayerPrefs.GetString("language").Equals("fa"))
        {
            text = ArabicSupport.ArabicFixer.Fix(text);
        }
        return text;
    }
}
