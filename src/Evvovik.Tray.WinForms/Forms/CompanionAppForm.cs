/*
 * Shows the embedded companion page in the current culture and exposes the given interface to it
 * as the async JavaScript object hostInterface. The form hides itself when that interface raises
 * WindowClosing.
 */
using CefSharp;
using CefSharp.WinForms;
using Evvovik.Tray.WinForms.CefSupport;
using Evvovik.Tray.WinForms.Translations;
using System;
using System.Windows.Forms;

namespace Evvovik.Tray.WinForms.Forms
{
    public class CompanionAppForm : ChromiumFormBase
    {
        private const string StartUrl = "embedded://companionapp/";
        private readonly ITranslationService _translationService;
        private System.ComponentModel.IContainer components;

        public CompanionAppForm(ITranslationService translationService, CompanionApplicationInterface companionAppInterface)
        {
            InitializeComponent();
            _translationService = translationService ?? throw new ArgumentNullException(nameof(translationService));
            ResizeBegin += (s, e) => SuspendLayout();
            ResizeEnd += (s, e) => ResumeLayout(true);

            // A null companion interface fails here with NullReferenceException, unlike the
            // translation service, which gets an ArgumentNullException.
            companionAppInterface.WindowClosing += CompanionAppInterface_WindowClosing;

            CreateAndAddBrowser($"{StartUrl}?culture={_translationService.Culture.Name}", b =>
            {
                b.RegisterAsyncJsObject("hostInterface", companionAppInterface);
            });
        }

        private void CompanionAppInterface_WindowClosing(object sender, EventArgs e)
        {
            // DoHide marshals to the UI thread when the event is raised on another thread.
            DoHide();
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CompanionAppForm));
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(989, 665);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "CompanionAppForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "DS HUB Companion";
            this.ResumeLayout(false);
        }
    }
}
