using System;
using System.Globalization;

namespace Evvovik.Tray.WinForms.Translations
{
    /// <summary>
    /// Texts in the chosen language; the choice is kept across starts.
    /// </summary>
    public interface ITranslationService
    {
        CultureInfo Culture { get; }

        event EventHandler<EventArgs> LanguageChanging;

        string GetTranslation(string key);

        string GetTranslation(string key, string fallback);

        void ChangeLanguage(string culture);
    }
}
