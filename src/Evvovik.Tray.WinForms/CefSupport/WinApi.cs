using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Evvovik.Tray.WinForms.CefSupport
{
	/// <summary>
	///   Where the Windows shell shows the task bar and the tray icons. Without the shell (Mono on Linux)
	///   the task bar is the part of the primary screen outside its working area, and icon bounds are unknown.
	/// </summary>
	internal static class WinApi
	{
		private static bool HasShell => Environment.OSVersion.Platform == PlatformID.Win32NT;

		public static Rectangle GetTrayRectangle()
		{
			if (HasShell && GetWindowRect(FindWindow("Shell_TrayWnd", null), out var rect))
			{
				return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
			}

			var bounds = Screen.PrimaryScreen.Bounds;
			var work = Screen.PrimaryScreen.WorkingArea;
			if (work.Top > bounds.Top)
			{
				return Rectangle.FromLTRB(bounds.Left, bounds.Top, bounds.Right, work.Top);
			}
			if (work.Left > bounds.Left)
			{
				return Rectangle.FromLTRB(bounds.Left, bounds.Top, work.Left, bounds.Bottom);
			}
			if (work.Right < bounds.Right)
			{
				return Rectangle.FromLTRB(work.Right, bounds.Top, bounds.Right, bounds.Bottom);
			}
			return Rectangle.FromLTRB(bounds.Left, work.Bottom, bounds.Right, bounds.Bottom);
		}

		public static bool TryGetTrayIconBounds(NotifyIcon notifyIcon, out Rectangle bounds)
		{
			bounds = Rectangle.Empty;
			if (!HasShell)
			{
				return false;
			}

			// NotifyIcon keeps the window and id it registers with the shell in private fields.
			var window = typeof(NotifyIcon).GetField("window", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(notifyIcon) as NativeWindow;
			var id = typeof(NotifyIcon).GetField("id", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(notifyIcon);
			if (window == null || !(id is int uID))
			{
				return false;
			}

			var identifier = new NotifyIconIdentifier { cbSize = Marshal.SizeOf<NotifyIconIdentifier>(), hWnd = window.Handle, uID = (uint)uID };
			if (Shell_NotifyIconGetRect(ref identifier, out var rect) != 0)
			{
				return false;
			}

			bounds = Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
			return true;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct Rect
		{
			public int Left, Top, Right, Bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct NotifyIconIdentifier
		{
			public int cbSize;
			public IntPtr hWnd;
			public uint uID;
			public Guid guidItem;
		}

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll")]
		private static extern bool GetWindowRect(IntPtr hWnd, out Rect lpRect);

		[DllImport("shell32.dll")]
		private static extern int Shell_NotifyIconGetRect(ref NotifyIconIdentifier identifier, out Rect iconLocation);
	}
}
