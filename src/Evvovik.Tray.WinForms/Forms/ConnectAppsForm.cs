/*
 * Shows the embedded connect-apps page in the current culture and exposes the given host to it as
 * an async JavaScript object.
 */
using CefSharp;
using CefSharp.WinForms;
using Evvovik.Tray.WinForms.CadCamAppConnector;
using Evvovik.Tray.WinForms.Translations;
using System.Windows.Forms;

namespace Evvovik.Tray.WinForms.Forms
{
    public class ConnectAppsForm : ChromiumFormBase
    {
        private const string StartUrl = "embedded://trayapp/connect-apps";
        private System.ComponentModel.IContainer components;

        public ConnectAppsForm(ITranslationService translationService, ConnectAppsHost connectAppsHost)
        {
            InitializeComponent();

            CreateAndAddBrowser($"{StartUrl}?culture={translationService.Culture.Name}", (browser) =>
            {
                browser.RegisterAsyncJsObject("connectAppsHost", connectAppsHost);
                // The same object is registered under a second name, so the page can reach it as
                // either connectAppsHost or hostInterface.
                browser.RegisterAsyncJsObject("hostInterface", connectAppsHost);
            });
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectAppsForm));
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(476, 572);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "ConnectAppsForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "DS Hub - ConnectApps";
            this.ResumeLayout(false);
        }
    }
}
