// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using CefSharp.WinForms;

namespace CefSharp
{
    public static class WebBrowserExtensions
    {
        /// <summary>
        /// Runs no script: shows it in the browser's text area and writes it to standard output.
        /// </summary>
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            ((ChromiumWebBrowser)browser).Show("script: " + script);
        }

        /// <summary>
        /// Focuses the browser's console line.
        /// </summary>
        public static void ShowDevTools(this IWebBrowser browser)
        {
            ((ChromiumWebBrowser)browser).FocusConsole();
        }

        public static IFrame GetMainFrame(this IWebBrowser browser)
        {
            return ((ChromiumWebBrowser)browser).MainFrame;
        }
    }
}
