// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using CefSharp.WinForms;

namespace CefSharp
{
    /// <summary>
    /// The main frame of a browser: its address, and scripts shown instead of run.
    /// </summary>
    internal class Frame : IFrame
    {
        private readonly ChromiumWebBrowser _browser;

        public Frame(ChromiumWebBrowser browser)
        {
            _browser = browser;
        }

        public bool IsMain => true;

        public string Url => _browser.Address;

        public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1)
        {
            _browser.ExecuteScriptAsync(code);
        }
    }
}
