/*
 * Base for forms that host a single docked Chromium browser. CreateAndAddBrowser builds the
 * browser, lets the subclass configure it, then adds it to the form, and Reload returns it to that
 * first URL. The form acts as the browser's render-process message handler to flag when a
 * JavaScript context exists. It forwards console messages through a public event and hides instead
 * of closing when the user closes it.
 */
using System;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Evvovik.Tray.WinForms.CefSupport;

namespace Evvovik.Tray.WinForms.Forms
{
    public class ChromiumFormBase : Form, IRenderProcessMessageHandler
    {
        protected string InitialUrl;
        public event EventHandler<ConsoleMessageEventArgs> OnBrowserConsoleMessage;
        protected ChromiumWebBrowser Browser { get; set; }
        protected bool IsJavaScriptReady { get; private set; }

        protected void CreateAndAddBrowser(string initialUrl, Action<ChromiumWebBrowser> configure = null)
        {
            var browser = new ChromiumWebBrowser(initialUrl)
            {
                Dock = DockStyle.Fill,
                KeyboardHandler = new KeyboardHandler(initialUrl),
                RenderProcessMessageHandler = this,
            };
            browser.IsBrowserInitializedChanged += Browser_IsBrowserInitializedChanged;
            browser.ConsoleMessage += Browser_ConsoleMessage;
            // Configuration runs before the control joins Controls, where it can get a window
            // handle and create its browser, so settings and JavaScript objects are in place
            // first.
            configure?.Invoke(browser);

            Browser = browser;
            InitialUrl = initialUrl;
            Controls.Add(Browser);
        }

        protected void Browser_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            OnBrowserConsoleMessage?.Invoke(sender, e);
        }

        public void Reload()
        {
            // Does nothing until CreateAndAddBrowser has run.
            Browser?.Load(InitialUrl);
        }

        private void Browser_IsBrowserInitializedChanged(object sender, IsBrowserInitializedChangedEventArgs e)
        {
            if (!(sender is ChromiumWebBrowser b)) return;
            if (b.IsBrowserInitialized)
            {
            }
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ChromiumFormBase));
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "ChromiumFormBase";
            this.ResumeLayout(false);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Only a user close is cancelled, so the form and its browser stay alive for
                // reuse; other close reasons, such as application exit, proceed.
                e.Cancel = true;
                DoHide();
            }
            base.OnFormClosing(e);
        }

        protected void DoHide()
        {
            // Invoke blocks until Hide has run on the UI thread, so callers on other threads can
            // use this method.
            if (InvokeRequired)
            {
                Invoke(new Action(Hide));
                return;
            }
            Hide();
        }

        #region IRenderProcessMessageHandler

        public void OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            // Set when any frame's context is created; nothing in this class sets it back to
            // false.
            IsJavaScriptReady = true;
        }

        public void OnContextReleased(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
        }

        public void OnFocusedNodeChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IDomNode node)
        {
        }

        #endregion
    }
}
