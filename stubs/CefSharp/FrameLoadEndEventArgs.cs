// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System;

namespace CefSharp
{
    public class FrameLoadEndEventArgs : EventArgs
    {
        public IBrowser Browser { get; }

        public IFrame Frame { get; }

        public string Url { get; }

        public int HttpStatusCode { get; }

        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            Url = frame.Url;
            HttpStatusCode = httpStatusCode;
        }
    }
}
