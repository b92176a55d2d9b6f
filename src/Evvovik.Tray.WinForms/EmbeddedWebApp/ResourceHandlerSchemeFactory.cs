/*
 * Supplies a fresh EmbeddedFileResourceHandler for each request to the embedded scheme, which
 * TrayAppForm's start URL uses.
 */
using CefSharp;

namespace Evvovik.Tray.WinForms.EmbeddedWebApp {
    public class ResourceHandlerSchemeFactory : ISchemeHandlerFactory {
        public const string SCHEME_NAME = "embedded";
        
        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request) {
            return new EmbeddedFileResourceHandler();
        }
    }
}
