/*
 * Selects the Unity Localization locale that matches the given code.
 */
using UnityEngine;
using UnityEngine.Localization.Settings;
public class LanguageSwitcher : MonoBehaviour
{
    public void SetLanguage(string code)
    {
        LocalizationSettings.SelectedLocale =
            LocalizationSettings.AvailableLocales.GetLocale(code);
    }
}
