// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System.Collections.Generic;

namespace CefSharp
{
    /// <summary>
    /// Settings for all browsers.
    /// </summary>
    public class CefSettings
    {
        internal List<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public bool IgnoreCertificateErrors { get; set; }

        public string CachePath { get; set; }

        public LogSeverity LogSeverity { get; set; }

        public string BrowserSubprocessPath { get; set; }

        public string Locale { get; set; }

        public void RegisterScheme(CefCustomScheme cefCustomScheme)
        {
            CefCustomSchemes.Add(cefCustomScheme);
        }
    }
}
