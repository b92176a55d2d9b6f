// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System.Collections.Specialized;

namespace CefSharp
{
    public interface IResponse
    {
        int StatusCode { get; set; }

        string StatusText { get; set; }

        string MimeType { get; set; }

        NameValueCollection ResponseHeaders { get; set; }
    }
}
