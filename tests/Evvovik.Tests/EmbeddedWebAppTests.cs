using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Threading;
using CefSharp;
using Evvovik.Tray.WinForms.EmbeddedWebApp;
using Xunit;

namespace Evvovik.Tests
{
    public class EmbeddedWebAppTests
    {
        /// <summary>
        /// The expected text shows which page was served: the trayapp root, the connect-apps route
        /// with its element id, or the companionapp page. A culture query after the path doesn't
        /// change the MIME type.
        /// </summary>
        [Theory]
        [InlineData("embedded://trayapp/?culture=de-DE", "window.clientInterface")]
        [InlineData("embedded://trayapp/connect-apps?culture=de-DE", "id=\"connect-apps\"")]
        [InlineData("embedded://companionapp/", "hostInterface.getServices()")]
        public void Embedded_pages_are_served_with_their_mime_type(string url, string content)
        {
            var (response, body) = Serve(new ResourceHandlerSchemeFactory(), url);

            Assert.Equal(200, response.StatusCode);
            Assert.Equal("text/html", response.MimeType);
            Assert.Contains(content, body);
        }

        /// <summary>
        /// A file that isn't in the trayapp bundle and a host that has no bundle are both refused
        /// at ProcessRequest. Serve therefore returns no response at all, rather than a 404.
        /// </summary>
        [Theory]
        [InlineData("embedded://trayapp/missing.js")]
        [InlineData("embedded://otherapp/")]
        public void Unknown_paths_are_refused(string url)
        {
            Assert.Null(Serve(new ResourceHandlerSchemeFactory(), url).Response);
        }

        [Fact]
        public void Debug_web_roots_serve_files_from_their_folder()
        {
            // The folder gets a random GUID name under the temp path, and the finally block
            // deletes it along with its contents.
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            try
            {
                File.WriteAllText(Path.Combine(root, "index.html"), "<p>live</p>");
                // Only trayapp is mapped, so this factory must refuse companionapp even though the
                // built-in factory serves it.
                var factory = new DebugResourceSchemeHandlerFactory(new Dictionary<string, string> { ["trayapp"] = root });

                // No file named connect-apps exists in the folder, yet the folder's index.html
                // comes back for that route.
                var (response, body) = Serve(factory, "embedded://trayapp/connect-apps");

                Assert.Equal("text/html", response.MimeType);
                Assert.Equal("<p>live</p>", body);
                Assert.Null(Serve(factory, "embedded://companionapp/").Response);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Drives a resource handler as the browser does; a refused request gives no response.
        /// </summary>
        private static (Response Response, string Body) Serve(ISchemeHandlerFactory factory, string url)
        {
            var request = new Request { Url = url };
            // Null browser and frame are passed, and the stub request carries only a URL.
            using var handler = factory.Create(null, null, "embedded", request);
            var callback = new Callback();
            // False means the handler refused the URL. True promises a later Continue on the
            // callback, and the 5-second wait below fails the test if that never comes.
            if (!handler.ProcessRequest(request, callback))
                return (null, null);
            Assert.True(callback.Continued.Wait(5000));

            var response = new Response();
            // The response length and redirect URL outputs are discarded; only the status and MIME
            // type are checked.
            handler.GetResponseHeaders(response, out _, out _);
            var buffer = new byte[4096];
            var body = new MemoryStream();
            // Each pass wraps the same 4096-byte buffer in a new stream, so the handler writes
            // from offset 0. The read bytes are appended until ReadResponse returns false.
            while (handler.ReadResponse(new MemoryStream(buffer), out var read, new Callback()))
                body.Write(buffer, 0, read);
            return (response, Encoding.UTF8.GetString(body.ToArray()));
        }

        private class Request : IRequest
        {
            public string Url { get; set; }
        }

        private class Response : IResponse
        {
            public int StatusCode { get; set; }
            public string StatusText { get; set; }
            public string MimeType { get; set; }
            public NameValueCollection ResponseHeaders { get; set; }
        }

        /// <summary>
        /// Continue sets an event so Serve can block until the handler is ready. Cancel does
        /// nothing.
        /// </summary>
        private class Callback : ICallback
        {
            public ManualResetEventSlim Continued { get; } = new ManualResetEventSlim();
            public void Continue() => Continued.Set();
            public void Cancel() { }
            public void Dispose() { }
        }
    }
}
