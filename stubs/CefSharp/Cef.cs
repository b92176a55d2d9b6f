// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System.Collections.Generic;
using System.Linq;

namespace CefSharp
{
    /// <summary>
    /// Global start and end of the browser: keeps the schemes registered in the settings.
    /// </summary>
    public static class Cef
    {
        private static IBrowserProcessHandler _browserProcessHandler;

        internal static IReadOnlyList<CefCustomScheme> Schemes { get; private set; } = new CefCustomScheme[0];

        public static bool Initialize(CefSettings cefSettings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            Schemes = cefSettings.CefCustomSchemes.ToList();
            _browserProcessHandler = browserProcessHandler;
            browserProcessHandler?.OnContextInitialized();
            return true;
        }

        public static void Shutdown()
        {
            _browserProcessHandler?.Dispose();
            _browserProcessHandler = null;
            Schemes = new CefCustomScheme[0];
        }
    }
}
