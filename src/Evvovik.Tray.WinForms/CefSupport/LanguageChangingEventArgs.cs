using System;

namespace Evvovik.Tray.WinForms.CefSupport
{
	/// <summary>
	///   The culture the page asks for.
	/// </summary>
	public class LanguageChangingEventArgs : EventArgs
	{
		public string Culture { get; }

		public LanguageChangingEventArgs(string culture)
		{
			Culture = culture;
		}
	}
}
