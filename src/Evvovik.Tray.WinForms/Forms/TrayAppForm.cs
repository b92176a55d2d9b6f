/*
 * Tray window that hosts the tray web app in a Chromium browser and connects it to the rest of the
 * program. The page loads from the embedded scheme with the current culture in its query and
 * receives trayAppInterface as hostInterface. The events of that object hide, show or close the
 * window and change the language, each marshalled to the window's thread. UpdateData pushes sorted
 * server and service lists to the page as JSON, waiting for the page to load if scripts cannot run
 * yet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Evvovik.Tray.WinForms.CefSupport;
using Evvovik.Tray.WinForms.Discovery;
using Evvovik.Tray.WinForms.EmbeddedWebApp;
using Evvovik.Tray.WinForms.Translations;

namespace Evvovik.Tray.WinForms.Forms {
    internal class TrayAppForm : AutoPositioningTrayForm {
        private const string StartUrl = "embedded://trayapp/";

        private readonly ILogger<TrayAppForm> _logger;
        private readonly ITranslationService _translationService;

        private System.ComponentModel.IContainer components = null;

        public TrayAppForm(ILogger<TrayAppForm> logger, ITranslationService translationService, TrayApplicationInterface trayAppInterface) {
            this.InitializeComponent();

            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _translationService = translationService ?? throw new ArgumentNullException(nameof(translationService));
            // A language change sets the window thread's culture, so later formatting on that
            // thread follows the chosen language.
            _translationService.LanguageChanging += _translationService_LanguageChanging;

            // suspend layout when resizing the window to reduce flickering
            this.ResizeBegin += (s, e) => {
                this.SuspendLayout();
            };
            this.ResizeEnd += (s, e) => {
                this.ResumeLayout(true);
            };

            // These handlers go through ExecuteOnWindowThread, so the events may be raised from
            // any thread.
            trayAppInterface.WindowClosing += WindowClosingHandler;
            trayAppInterface.WindowShowing += WindowShowingHandler;
            trayAppInterface.ApplicationClosing += ApplicationClosingHandler;
            trayAppInterface.LanguageChanging += (s, e) => _translationService.ChangeLanguage(e.Culture);

            CreateAndAddBrowser($"{StartUrl}?culture={_translationService.Culture.Name}", b => {
                b.RegisterAsyncJsObject("hostInterface", trayAppInterface);
            });
        }

        public void NavigateToOverview() {
            // The call does nothing until the browser and its main frame are ready; the script
            // also checks that the page has defined clientInterface.
            if (this.Browser.IsBrowserInitialized && this.Browser.CanExecuteJavascriptInMainFrame) {
                this.Browser
                        .ExecuteScriptAsync("if (window.clientInterface) { window.clientInterface.navigateToOverview(); }");
            }
        }

        protected override void OnVisibleChanged(EventArgs e) {
            base.OnVisibleChanged(e);

            // Hiding resets the page to its overview, so the next showing starts there.
            if (!this.Visible) {
                this.NavigateToOverview();
            }
        }

        private void _translationService_LanguageChanging(object sender, EventArgs e) {
            this.ExecuteOnWindowThread(() => {
                var culture = _translationService.Culture;
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
            });
        }

        public void ShowDevTools() {
            this.Browser.ShowDevTools();
        }
        private void WindowClosingHandler(object sender, EventArgs e) {
            ExecuteOnWindowThread(this.Hide);
        }

        private void WindowShowingHandler(object sender, EventArgs e) {
            ExecuteOnWindowThread(this.Show);
        }

        private void ApplicationClosingHandler(object sender, EventArgs e) {
            ExecuteOnWindowThread(Close);
        }

        public void UpdateData(IEnumerable<IServer> servers, IEnumerable<IService> services) {
            // Updates that arrive before the browser exists are dropped, not queued.
            if (this.Browser == null) {
                return;
            }

            // ToArray takes a snapshot of the sorted lists, so a deferred send uses this call's
            // data even if the sources change later.
            var sortedServers = servers.OrderBy(s => s.ConfigurationLink.ToString()).ToArray();
            var sortedServices = services.OrderBy(s => s.DisplayName).ToArray();

            if (this.Browser.IsBrowserInitialized && this.IsJavaScriptReady) {
                _logger.LogDebug("Browser is ready, notifying it");
                this.NotifyBrowser(sortedServers, sortedServices);
            } else {
                _logger.LogDebug("Browser is not yet ready, notifying it later");
                // The page takes scripts once it has loaded; the handler removes itself after its first
                // run, so a late update is delivered once; each call made before readiness adds its own handler.
                EventHandler<FrameLoadEndEventArgs> evt = null;
                evt = (s, e) => {
                    this.NotifyBrowser(sortedServers, sortedServices);
                    this.Browser.FrameLoadEnd -= evt;
                };
                this.Browser.FrameLoadEnd += evt;
            }
        }

        /// <summary>
        /// Invoke blocks until the action has run on the window thread; when already on that
        /// thread, the action runs directly.
        /// </summary>
        private void ExecuteOnWindowThread(Action action) {
            if (this.InvokeRequired) {
                this.Invoke(action);
            } else {
                action();
            }
        }

        private void NotifyBrowser(IEnumerable<IServer> servers, IEnumerable<IService> services) {
            // The JSON is placed into the script as object literals; the doubled braces are the
            // literal braces of the if block.
            var serversJson = JsonConvert.SerializeObject(servers);
            var servicesJson = JsonConvert.SerializeObject(services);
            Trace.WriteLine("Sending servers to client: " + serversJson);
            Trace.WriteLine("Sending services to client: " + servicesJson);
            this.Browser
                    .ExecuteScriptAsync($"if (window.clientInterface) {{ window.clientInterface.updateData({serversJson}, {servicesJson}); }}");
        }

        /// <summary>
        /// Bereinigende Ressourcen, falls erforderlich.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing) {
            // Releases the designer components, then lets the base form dispose the rest.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrayAppForm));
            this.SuspendLayout();
            // 
            // TrayAppForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(397, 572);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "TrayAppForm";
            this.Text = "TrayForm";
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
