// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
namespace CefSharp
{
    public enum LogSeverity
    {
        Default = 0,
        Verbose,
        Info,
        Warning,
        Error,
        Disable = 99
    }
}
