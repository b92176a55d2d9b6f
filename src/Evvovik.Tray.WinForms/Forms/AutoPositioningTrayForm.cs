/*
 * Places a borderless browser form, hidden from the taskbar, next to a given notification-area
 * icon. When no icon is set or its bounds cannot be read, it goes to the bottom-right of the
 * primary screen's working area instead. Placement is recomputed on load and on every activation,
 * so SetPositionRelativeTo takes effect at the next activation. The form is centered on the
 * reference point, then clamped inside the working area with a 5-pixel margin.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Evvovik.Tray.WinForms.CefSupport;

namespace Evvovik.Tray.WinForms.Forms
{
    public class AutoPositioningTrayForm : ChromiumFormBase
    {
        private readonly Point _margin;
        private NotifyIcon _notifyIcon;

        public AutoPositioningTrayForm()
        {
            // Manual placement keeps Windows from overriding the Left and Top values set by
            // Reposition.
            StartPosition = FormStartPosition.Manual;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;

            _margin = new Point(5, 5);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Reposition();
        }

        public void SetPositionRelativeTo(NotifyIcon notifyIcon)
        {
            _notifyIcon = notifyIcon;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            Reposition();
        }

        private void Reposition()
        {
            var referencePosition = _notifyIcon == null
                ? GetDefaultReferencePosition()
                : GetTrayIconReferencePosition();

            referencePosition.X -= Width / 2;
            referencePosition.Y -= Height / 2;

            var formArea = Screen.PrimaryScreen.WorkingArea;
            var position = CalculatePosition(WinApi.GetTrayRectangle());

            // Example: a 1920x1040 working area at origin, a 284x261 form and an icon centered at
            // (1800, 1060) give (1658, 930), which is clamped to (1631, 774). The working-area
            // offset is added to the lower bound when the tray lies in the left or top half of the
            // screen, and subtracted from the upper bound otherwise.
            var adjustedPosition = new Point(
                Math.Min(Math.Max(referencePosition.X, (position.Left ? formArea.X : 0) + _margin.X), formArea.X + formArea.Width - Width - _margin.X - (!position.Left ? formArea.X : 0)),
                Math.Min(Math.Max(referencePosition.Y, (position.Top ? formArea.Y : 0) + _margin.Y), formArea.Y + formArea.Height - Height - _margin.Y - (!position.Top ? formArea.Y : 0))
            );
            Left = adjustedPosition.X;
            Top = adjustedPosition.Y;
        }

        private Point GetDefaultReferencePosition()
        {
            var formArea = Screen.PrimaryScreen.WorkingArea;
            return new Point(formArea.Width, formArea.Height);
        }

        private Point GetTrayIconReferencePosition()
        {
            if (WinApi.TryGetTrayIconBounds(_notifyIcon, out var trayIconBounds))
            {
                return new Point(trayIconBounds.Left + trayIconBounds.Width / 2, trayIconBounds.Top + trayIconBounds.Height / 2);
            }
            else
            {
                return GetDefaultReferencePosition();
            }
        }

        private Position CalculatePosition(Rectangle trayRect)
        {
            var screenBounds = Screen.PrimaryScreen.Bounds;
            // Each flag is true when the tray rectangle's edge lies in the left or top half of the
            // full screen bounds.
            var thresholdX = screenBounds.Width / 2;
            var thresholdY = screenBounds.Height / 2;
            return new Position
            {
                Left = trayRect.Left < thresholdX,
                Top = trayRect.Top < thresholdY
            };
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoPositioningTrayForm));
            this.SuspendLayout();
            this.ClientSize = new Size(284, 261);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "AutoPositioningTrayForm";
            this.ResumeLayout(false);
        }

        private struct Position
        {
            public bool Left { get; set; }
            public bool Top { get; set; }
        }
    }
}
