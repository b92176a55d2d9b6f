// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System.Web;

namespace CefSharp
{
    public class ResourceHandler
    {
        /// <summary>
        /// The MIME type of a file extension such as ".html".
        /// </summary>
        public static string GetMimeType(string extension)
        {
            return MimeMapping.GetMimeMapping("file" + extension);
        }
    }
}
