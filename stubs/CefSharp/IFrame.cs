// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
namespace CefSharp
{
    public interface IFrame
    {
        bool IsMain { get; }

        string Url { get; }

        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }
}
