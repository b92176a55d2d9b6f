/*
 * Tests the WinForms tray pieces together with the TrayApplicationInterface that the page calls:
 * notification priority and pop-ups, saved language and text fallbacks, window commands, data
 * handed over during page load, storage remapping after a reload, in-memory storage, and F5
 * handling. The constructor points XDG_CONFIG_HOME at a fresh folder for each test. Dispose shuts
 * Cef down, restores that variable and the cultures, and deletes the folder. Tests that need a
 * live page call Cef.Initialize with an embedded scheme, then watch the form's console messages to
 * learn what the page did.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Evvovik.Tray.WinForms.CefSupport;
using Evvovik.Tray.WinForms.Discovery;
using Evvovik.Tray.WinForms.EmbeddedWebApp;
using Evvovik.Tray.WinForms.Forms;
using Evvovik.Tray.WinForms.Notifications;
using Evvovik.Tray.WinForms.Translations;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Evvovik.Tests
{
    public class TrayTests : IDisposable
    {
        private readonly string _configHome = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _previousConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        /// <summary>
        /// One interface per test, shared by the handler or form under test and by the calls that
        /// stand in for the page.
        /// </summary>
        private readonly TrayApplicationInterface _trayInterface = new TrayApplicationInterface();

        public TrayTests()
        {
            // The chosen language is saved under the application data folder, here a fresh one.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
        }

        /// <summary>
        /// The highest priority present wins, error over warning over normal. Entries with a null
        /// payload or marked read leave Normal, and an empty list gives NoNotifications. In these
        /// rows only warning and error pop up.
        /// </summary>
        [Theory]
        [InlineData("[{\"payload\":{\"priority\":\"normal\"}},{\"payload\":{\"priority\":\"error\"}},{\"payload\":{\"priority\":\"warning\"}}]", NotificationPriority.Error, true)]
        [InlineData("[{\"payload\":{\"priority\":\"normal\"}},{\"payload\":{\"priority\":\"warning\"}}]", NotificationPriority.Warning, true)]
        [InlineData("[{\"payload\":null},{\"isRead\":true}]", NotificationPriority.Normal, false)]
        [InlineData("[]", NotificationPriority.NoNotifications, false)]
        public void Notifications_from_the_page_set_the_priority_and_pop_up(string notifications, NotificationPriority priority, bool popsUp)
        {
            var handler = new NotificationHandler(_trayInterface);
            var priorities = new List<NotificationPriority>();
            var popUps = 0;
            handler.NotificationPriorityChanged += (s, p) => priorities.Add(p);
            handler.PoppingUp += (s, e) => popUps++;

            // One SetNotifications call must raise exactly one priority change.
            _trayInterface.SetNotifications(notifications);

            Assert.Equal(priority, Assert.Single(priorities));
            Assert.Equal(popsUp ? 1 : 0, popUps);
        }

        [Fact]
        public void The_chosen_language_is_restored_and_missing_texts_fall_back()
        {
            var translations = new TranslationService(NullLogger<TranslationService>.Instance);
            // The interface only raises LanguageChanging, so the service switches language only
            // when a handler is wired up like this one.
            _trayInterface.LanguageChanging += (s, e) => translations.ChangeLanguage(e.Culture);

            _trayInterface.ChangeLanguage("de-DE");

            Assert.Equal("Beenden", translations.GetTranslation("tray.menu.exit"));
            // A second service reads the saved culture from the temp config folder, which shows
            // the choice was written to disk.
            Assert.Equal("de-DE", new TranslationService(NullLogger<TranslationService>.Instance).Culture.Name);

            // After switching to fr-FR the key yields the English text. An unknown key returns
            // itself unless a fallback is given, and a malformed culture name throws.
            translations.ChangeLanguage("fr-FR");
            Assert.Equal("Exit", translations.GetTranslation("tray.menu.exit"));
            Assert.Equal("unknown.key", translations.GetTranslation("unknown.key"));
            Assert.Equal("fallback", translations.GetTranslation("unknown.key", "fallback"));
            Assert.Throws<InvalidOperationException>(() => translations.ChangeLanguage("not a culture!"));
        }

        [Fact]
        public void The_page_hides_shows_and_renames_the_tray_window()
        {
            var translations = new TranslationService(NullLogger<TranslationService>.Instance);
            // The form subscribes to this interface, so the page-style calls below act on it
            // directly.
            using var form = new TrayAppForm(NullLogger<TrayAppForm>.Instance, translations, _trayInterface);
            string opened = null;
            _trayInterface.BrowserOpening += (s, url) => opened = url;
            form.Show();

            // Each interface call stands in for the page. The form hides, shows, follows the
            // language change and passes the URL on to BrowserOpening.
            _trayInterface.CloseWindow();
            Assert.False(form.Visible);
            _trayInterface.ShowWindow();
            Assert.True(form.Visible);
            _trayInterface.ChangeLanguage("de-DE");
            Assert.Equal("de-DE", translations.Culture.Name);
            _trayInterface.OpenInBrowser("http://127.0.0.1:5080/configuration");
            Assert.Equal("http://127.0.0.1:5080/configuration", opened);
        }

        [Fact]
        public void Data_found_while_the_page_loads_reaches_the_page()
        {
            // The page's request waits until the data is handed over: the browser exists, its page does not yet.
            var requested = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            // The scheme factory blocks inside Create until release is set, so the page's first
            // request stays in flight while the browser exists.
            Cef.Initialize(EmbeddedScheme(new HeldSchemeHandlerFactory(requested, release)), false, null);
            using var form = new TrayAppForm(NullLogger<TrayAppForm>.Instance, new TranslationService(NullLogger<TranslationService>.Instance), _trayInterface);
            var delivered = new ManualResetEventSlim();
            form.OnBrowserConsoleMessage += (s, e) => { if (e.Message.Contains("updateData([]")) delivered.Set(); };
            form.Show();
            Assert.True(requested.Wait(5000));

            // UpdateData is called before the page can exist. The empty lists must still reach the
            // page once it loads, which the console message containing updateData([] confirms.
            form.UpdateData(new IServer[0], new IService[0]);
            release.Set();

            Assert.True(delivered.Wait(5000));
        }

        [Fact]
        public void A_browser_window_hands_storage_to_the_host_again_after_a_reload()
        {
            // The built-in factory serves the real trayapp page, which logs its storage remapping
            // to the console.
            Cef.Initialize(EmbeddedScheme(new ResourceHandlerSchemeFactory()), false, null);
            using var form = new BrowserForm("embedded://trayapp/");
            // A semaphore counts each message separately, one for the first load and one after the
            // reload, where a set event could not be waited on twice.
            var remapped = new SemaphoreSlim(0);
            form.OnBrowserConsoleMessage += (s, e) => { if (e.Message.Contains("Remapping storages to host")) remapped.Release(); };
            form.Show();
            Assert.True(remapped.Wait(5000));

            form.Reload();

            Assert.True(remapped.Wait(5000));
        }

        [Fact]
        public void Browser_storage_is_kept_by_the_host()
        {
            // LocalStorage and SessionStorage are static stores kept apart. The same key holds
            // different values in each, and removing or clearing in one leaves the other alone.
            var local = HostApplicationInMemoryStorageInterface.LocalStorage;
            local.SetItem("token", "abc");
            HostApplicationInMemoryStorageInterface.SessionStorage.SetItem("token", "session");

            Assert.Equal("abc", local.GetItem("token"));
            local.RemoveItem("token");
            Assert.Null(local.GetItem("token"));
            Assert.Equal("session", HostApplicationInMemoryStorageInterface.SessionStorage.GetItem("token"));
            HostApplicationInMemoryStorageInterface.SessionStorage.Clear();
            Assert.Null(HostApplicationInMemoryStorageInterface.SessionStorage.GetItem("token"));
        }

        [Fact]
        public void F5_reloads_the_start_page_and_other_keys_pass()
        {
            // The handler is given the start page that F5 returns to.
            var handler = new KeyboardHandler("embedded://trayapp/");
            using var browser = new ChromiumWebBrowser("about:blank");

            // A returns false, so the key passes to the browser and the address stays. F5 is
            // handled and sets the address to the start page, and F12 is handled as well.
            Assert.False(handler.OnKeyEvent(browser, null, KeyType.RawKeyDown, (int)Keys.A, 0, CefEventFlags.None, false));
            Assert.Equal("about:blank", browser.Address);
            Assert.True(handler.OnKeyEvent(browser, null, KeyType.RawKeyDown, (int)Keys.F5, 0, CefEventFlags.None, false));
            Assert.Equal("embedded://trayapp/", browser.Address);
            Assert.True(handler.OnKeyEvent(browser, null, KeyType.RawKeyDown, (int)Keys.F12, 0, CefEventFlags.None, false));
        }

        /// <summary>
        /// Registers the given factory for the embedded scheme in fresh Cef settings.
        /// </summary>
        private static CefSettings EmbeddedScheme(ISchemeHandlerFactory factory)
        {
            var settings = new CefSettings();
            settings.RegisterScheme(new CefCustomScheme { SchemeName = "embedded", SchemeHandlerFactory = factory });
            return settings;
        }

        public void Dispose()
        {
            Cef.Shutdown();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _previousConfigHome);
            // The defaults are cleared so cultures set during a test don't carry over to later
            // tests on other threads; the current thread goes back to invariant.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = null;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            if (Directory.Exists(_configHome))
                Directory.Delete(_configHome, true);
        }

        /// <summary>
        /// Holds the first resource request. Create signals requested, blocks the calling thread
        /// until release is set, then returns an embedded file handler.
        /// </summary>
        private class HeldSchemeHandlerFactory : ISchemeHandlerFactory
        {
            private readonly ManualResetEventSlim _requested;
            private readonly ManualResetEventSlim _release;

            public HeldSchemeHandlerFactory(ManualResetEventSlim requested, ManualResetEventSlim release) => (_requested, _release) = (requested, release);

            public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
            {
                _requested.Set();
                _release.Wait();
                return new EmbeddedFileResourceHandler();
            }
        }
    }
}
