/*
 * Loads one flat string dictionary per culture from embedded JSON resources. It picks the culture
 * from a saved config file or the current UI culture, applies it to the process and the current
 * thread, and saves each change back to the file. Lookups use the calling thread's UI culture,
 * then the culture-neutral "i18n" dictionary, then the given fallback. The constructor loads
 * translations and records the current culture before calling ChangeLanguage, so a saved value
 * equal to the current culture changes nothing and writes nothing.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Reflection;

namespace Evvovik.Tray.WinForms.Translations
{
    public class TranslationService : ITranslationService
    {
        /// <summary>
        /// Resources named ...i18n.translations.json yield this key, since their third-from-last
        /// dot-separated segment is i18n.
        /// </summary>
        private const string _FALLBACK = "i18n";

        private readonly ILogger<TranslationService> _logger;
        private readonly Dictionary<string, Dictionary<string, string>> _translations;
        /// <summary>
        /// The file sits in a folder named after the entry assembly under the user's
        /// application-data directory.
        /// </summary>
        private readonly string _configFilename = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            $@"ValtaraEvvovik\{Assembly.GetEntryAssembly().GetName().Name}",
            "trayLanguage.config");
        private string _currentCulture;

        public event EventHandler<EventArgs> LanguageChanging;

        public CultureInfo Culture => new CultureInfo(_currentCulture);

        public TranslationService(ILogger<TranslationService> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            _translations = LoadAllTranslationsFromResources();
            _currentCulture = Thread.CurrentThread.CurrentUICulture.Name;

            ChangeLanguage(ReadFromConfigFile());
        }

        private Dictionary<string, Dictionary<string, string>> LoadAllTranslationsFromResources()
        {
            var dictionary = new Dictionary<string, Dictionary<string, string>>();

            // Example: Evvovik.Tray.WinForms.Resources.i18n.de_DE.translations.json gives the
            // segment de_DE, stored as de-DE. Two resources with the same culture make Add throw,
            // which fails the constructor.
            foreach (var resource in Assembly.GetExecutingAssembly().GetManifestResourceNames().Where(rn => rn.StartsWith("Evvovik.Tray.WinForms.Resources.i18n") && rn.EndsWith("translations.json")))
            {
                var cultureName = this.ExtractCultureFromFileName(resource)
                    .Replace("_", "-");
                dictionary.Add(cultureName, LoadTranslationsFromResource(resource));
            }

            return dictionary;
        }

        private Dictionary<string, string> LoadTranslationsFromResource(string resourceName)
        {
            using (var mfr = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            using (var sr = new StreamReader(mfr))
            using (var jr = new JsonTextReader(sr))
            {
                _logger.LogDebug("Deserializing resource file {resourceName}", resourceName);
                var js = new JsonSerializer();
                // Expects a flat JSON object whose values are all strings.
                return js.Deserialize<Dictionary<string, string>>(jr);
            }
        }



        private string ExtractCultureFromFileName(string resourceName)
        {
            var fileNameParts = resourceName.Split('.');
            return fileNameParts[fileNameParts.Length - 3];
        }

        private string ReadFromConfigFile()
        {
            if (File.Exists(_configFilename))
            {
                // The whole file text is taken as the culture name, without trimming. With no
                // file, the current culture is returned, so ChangeLanguage does nothing.
                return File.ReadAllText(_configFilename);
            }
            return _currentCulture;
        }

        private void SaveToConfigFile(string culture)
        {
            var path = Path.GetDirectoryName(_configFilename);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            File.WriteAllText(_configFilename, culture);
        }

        public string GetTranslation(string key)
        {
            return GetTranslation(key, key);
        }

        public string GetTranslation(string key, string fallback)
        {
            var currentUICulture = Thread.CurrentThread.CurrentUICulture.Name;
            // Lookup is exact: with UI culture de-AT and only a de-DE dictionary, the key comes
            // from i18n or the fallback.
            if (_translations.ContainsKey(currentUICulture) && _translations[currentUICulture].ContainsKey(key))
            {
                return _translations[currentUICulture][key];
            }
            if (_translations.ContainsKey(_FALLBACK) && _translations[_FALLBACK].ContainsKey(key))
            {
                return _translations[_FALLBACK][key];
            }
            return fallback;
        }

        public void ChangeLanguage(string culture)
        {
            // A culture equal to the current one returns early, without writing the file or
            // raising LanguageChanging.
            if (culture == _currentCulture)
            {
                return;
            }

            try
            {
                var cultureInfo = new CultureInfo(culture);

                // The defaults apply to threads that have no culture of their own, such as ones
                // started later. The current thread already has one, so it is set explicitly
                // below.
                CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
                CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;

                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = cultureInfo;

                _currentCulture = culture;
                this.SaveToConfigFile(culture);

                OnLanguageChanging();
            }
            catch (Exception e)
            {
                // Any failure is wrapped, including an unknown culture name, a file write error or
                // an exception from a LanguageChanging handler. If saving fails, the culture is
                // already applied and recorded, but the event is not raised.
                throw new InvalidOperationException($"Cannot change culture to '{culture}'. See inner exception for details.", e);
            }
        }

        protected virtual void OnLanguageChanging()
        {
            LanguageChanging?.Invoke(this, EventArgs.Empty);
        }
    }
}
