// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
namespace CefSharp
{
    /// <summary>
    /// A scheme whose requests the factory's resource handlers answer.
    /// </summary>
    public class CefCustomScheme
    {
        public string SchemeName { get; set; }

        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }
}
