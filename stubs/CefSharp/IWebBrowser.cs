// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
namespace CefSharp
{
    public interface IWebBrowser
    {
        bool IsBrowserInitialized { get; }

        bool CanExecuteJavascriptInMainFrame { get; }

        void Load(string url);
    }
}
