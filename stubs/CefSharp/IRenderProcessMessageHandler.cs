// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
namespace CefSharp
{
    public interface IRenderProcessMessageHandler
    {
        void OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame);

        void OnContextReleased(IWebBrowser browserControl, IBrowser browser, IFrame frame);

        void OnFocusedNodeChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame, IDomNode node);
    }
}
