/*
 * Handles key presses in the embedded browser. On key-down, F5 reloads the URL given at
 * construction rather than the current page, and F12 opens the developer tools. Any other key goes
 * on to the browser.
 */
using System.Windows.Forms;

using CefSharp;

namespace Evvovik.Tray.WinForms.CefSupport
{
	/// <summary>
	///   F5 loads the start URL again, F12 shows the developer tools.
	/// </summary>
	public class KeyboardHandler : IKeyboardHandler
	{
		private readonly string _initialUrl;

		public KeyboardHandler(string initialUrl)
		{
			_initialUrl = initialUrl;
		}

		public bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode,
			CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
		{
			// Returning false leaves every key to the browser before OnKeyEvent sees it.
			return false;
		}

		public bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode,
			CefEventFlags modifiers, bool isSystemKey)
		{
			// Other event types return false, so each press acts once, on its down event.
			if (type != KeyType.RawKeyDown)
			{
				return false;
			}

			switch ((Keys)windowsKeyCode)
			{
				case Keys.F5:
					browserControl.Load(_initialUrl);
					// Returning true marks the key as handled.
					return true;
				case Keys.F12:
					browserControl.ShowDevTools();
					return true;
				default:
					return false;
			}
		}
	}
}
