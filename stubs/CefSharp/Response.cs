// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System.Collections.Specialized;

namespace CefSharp
{
    internal class Response : IResponse
    {
        public int StatusCode { get; set; }

        public string StatusText { get; set; }

        public string MimeType { get; set; }

        public NameValueCollection ResponseHeaders { get; set; }
    }
}
