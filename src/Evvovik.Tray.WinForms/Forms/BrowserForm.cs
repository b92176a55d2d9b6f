using CefSharp;
using CefSharp.WinForms;
using Evvovik.Tray.WinForms.CefSupport;
using System;
using System.Windows.Forms;

namespace Evvovik.Tray.WinForms.Forms
{
    public class BrowserForm : ChromiumFormBase
    {
        private System.ComponentModel.IContainer components;

        public BrowserForm() : this("http://localhost")
        { }

        public BrowserForm(string browserUrl)
        {
            // An empty string is rejected with the same ArgumentNullException as null.
            if (string.IsNullOrEmpty(browserUrl)) throw new ArgumentNullException(nameof(browserUrl));
            InitializeComponent();
            // Layout is suspended for the whole drag and performed once by ResumeLayout(true) when
            // resizing ends, instead of on every size step.
            ResizeBegin += (s, e) => SuspendLayout();
            ResizeEnd += (s, e) => ResumeLayout(true);

            CreateAndAddBrowser(browserUrl, b =>
            {
                b.BrowserSettings = new BrowserSettings
                {
                    WebSecurity = CefState.Disabled, // To allow CORS and Mixed Content
                    LocalStorage = CefState.Enabled, 
                };
                // The injected script calls setItem, getItem, removeItem and clear on
                // window.hostLocalStorage and window.hostSessionStorage, so these registered names
                // and the member names they expose to JavaScript must match it.
                b.RegisterJsObject("hostLocalStorage", HostApplicationInMemoryStorageInterface.LocalStorage);
                b.RegisterJsObject("hostSessionStorage",
                    HostApplicationInMemoryStorageInterface.SessionStorage,
                    new BindingOptions { CamelCaseJavascriptNames = true });
                b.ConsoleMessage += (s, e) =>
                {
                };
                b.FrameLoadEnd += Browser_FrameLoadEnd;
            });
        }

        /// Overrides localStorage and sessionStorage with the storage interfaces provided by the host application, so that they are persisted by the host; on every load of the main frame.
        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (!Browser.IsBrowserInitialized) { return; }
            // Subframe loads are skipped so only the top-level page gets the overrides. The script
            // runs on each main-frame load because each navigation starts a new JavaScript
            // context, where earlier overrides are gone.
            if (!e.Frame.IsMain) { return; }
            // Storage calls the page makes before its main frame finishes loading reach the
            // browser's own storage, since the overrides exist only once this script has run.
            e.Frame.ExecuteJavaScriptAsync(@"
                (function() {
                    console.log('From JS: Remapping storages to host');

                    localStorage.setItem = (key, value) => {
                        console.log(`From JS: localStorage.setItem(${key}, ${value})`);
                        return window.hostLocalStorage.setItem(key, value);
                    };
                    localStorage.getItem = (key) => {
                        console.log(`From JS: localStorage.getItem(${key})`);
                        return window.hostLocalStorage.getItem(key);
                    };
                    localStorage.removeItem = (key) => {
                        console.log(`From JS: localStorage.removeItem(${key})`);
                        return window.hostLocalStorage.removeItem(key);
                    };
                    localStorage.clear = () => {
                        console.log(`From JS: localStorage.clear()`);
                        return window.hostLocalStorage.clear();
                    };

                    sessionStorage.setItem = (key, value) => {
                        console.log(`From JS: sessionStorage.setItem(${key}, ${value})`);
                        return window.hostSessionStorage.setItem(key, value);
                    };
                    sessionStorage.getItem = (key) => {
                        console.log(`From JS: sessionStorage.getItem(${key})`);
                        return window.hostSessionStorage.getItem(key);
                    };
                    sessionStorage.removeItem = (key) => {
                        console.log(`From JS: sessionStorage.removeItem(${key})`);
                        return window.hostSessionStorage.removeItem(key);
                    };
                    sessionStorage.clear = () => {
                        console.log(`From JS: sessionStorage.clear()`);
                        return window.hostSessionStorage.clear();
                    };

                    console.log('From JS: Finished remapping storages to host');
                })();
            ", Browser.GetMainFrame().Url);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowserForm));
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 729);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(2);
            this.Name = "BrowserForm";
            this.StartPosition = FormStartPosition.WindowsDefaultBounds;
            this.Text = "DS Server";
            this.ResumeLayout(false);
        }
    }
}
