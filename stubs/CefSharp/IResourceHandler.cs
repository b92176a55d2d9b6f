// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System;
using System.IO;

namespace CefSharp
{
    /// <summary>
    /// Answers one request: ProcessRequest, then after the callback's Continue GetResponseHeaders,
    /// then ReadResponse until it returns false.
    /// </summary>
    public interface IResourceHandler : IDisposable
    {
        bool ProcessRequest(IRequest request, ICallback callback);

        void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl);

        bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback);

        bool CanGetCookie(Cookie cookie);

        bool CanSetCookie(Cookie cookie);

        void Cancel();
    }
}
