/*
 * Serves browser requests from resources embedded in the assembly, picking a resource set by the
 * request's host name. A static table, built once, maps lowercased resource names to their real
 * names for each namespace prefix. ProcessRequest resolves the URL against that table, opens the
 * resource stream on a worker thread and signals the browser, which then reads headers and data
 * through GetResponseHeaders and ReadResponse. URLs with no match are declined.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CefSharp;

namespace Evvovik.Tray.WinForms.EmbeddedWebApp {
    public class EmbeddedFileResourceHandler : IResourceHandler {
        private static readonly string[] EmbeddedResourceNamespace = {
            "TrayApp",
            "CompanionApp"
        };

        private static readonly Assembly Assembly = typeof(EmbeddedFileResourceHandler).Assembly;
        /// <summary>
        /// The outer key is the lowercased namespace, which matches the host name; the inner map
        /// goes from a lowercased resource name to its real name, so lookups ignore case.
        /// </summary>
        private static readonly ReadOnlyDictionary<string, ReadOnlyDictionary<string, string>> Resources;

        private Stream _stream;
        private string _mimeType;
        private long _length = 0;

        static EmbeddedFileResourceHandler() {
            var resources = new Dictionary<string, ReadOnlyDictionary<string, string>>();
            foreach (string resourceNamespace in EmbeddedResourceNamespace) {
                // Two resource names that differ only in case make ToDictionary throw, which fails
                // the type's initialization.
                var dict = Assembly.GetManifestResourceNames()
                        .Where(n => n.StartsWith(resourceNamespace))
                        .ToDictionary(n => n.ToLowerInvariant(), n => n);

                resources.Add(resourceNamespace.ToLowerInvariant(), new ReadOnlyDictionary<string, string>(dict));
            }

            Resources = new ReadOnlyDictionary<string, ReadOnlyDictionary<string, string>>(resources);
        }

        public bool ProcessRequest(IRequest request, ICallback callback) {
            var (resourceIdentifier, extension) = DetermineResourceIdentifierAndExtension(request);

            if (!string.IsNullOrEmpty(resourceIdentifier)) {
                // Returning true holds the response until callback.Continue; the stream, length
                // and MIME type are set before that call so that GetResponseHeaders sees them.
                Task.Run(() => {
                    using (callback) {
                        _stream = Assembly.GetManifestResourceStream(resourceIdentifier);
                        // A null stream gives length 0, and ReadResponse then ends the response at
                        // once.
                        _length = _stream == null ? 0 : _stream.Length;
                        _mimeType = ResourceHandler.GetMimeType(extension);

                        callback.Continue();
                    }
                });

                return true;
            }

            // The callback is disposed because no Continue will follow; returning false tells the
            // browser the request is not handled.
            callback.Dispose();
            return false;
        }

        private static (string resourceIdentifier, string extension) DetermineResourceIdentifierAndExtension(IRequest request) {
            var uri = new Uri(request.Url);
            var authority = uri.Host.ToLowerInvariant();
            var resourceFilePath = uri.Authority + (uri.AbsolutePath == "/" ? "/index.html" : uri.AbsolutePath).Replace("//", "/");

            // It's possible that last segment is a directory so check and re-write path accordingly
            var extension = Path.GetExtension(resourceFilePath);

            // Paths without an extension are client-side routes and fall back to the host's index.html.
            if (!File.Exists(resourceFilePath) && string.IsNullOrEmpty(extension)) {
                // For example, trayapp/settings has no extension and no matching file, so it
                // becomes trayapp/index.html.
                resourceFilePath = uri.Authority + "/index.html";

                //now that the path has changed we need to get the new extension
                extension = Path.GetExtension(resourceFilePath);
            }

            if (resourceFilePath.EndsWith("/")) {
                resourceFilePath = resourceFilePath.Substring(0, resourceFilePath.Length - 1);
            }

            // Builds the key form with backslash separators in lower case, such as
            // trayapp\css\app.css; it must equal a lowercased resource name in the host's set.
            var resourceFilePathForRessources = resourceFilePath.Replace("/", "\\").ToLowerInvariant();
            string resourceIdentifier = null;
            // An unknown host or name leaves the identifier null, and ProcessRequest then declines
            // the request.
            if (Resources.ContainsKey(authority) && Resources[authority].ContainsKey(resourceFilePathForRessources)) {
                resourceIdentifier = Resources[authority][resourceFilePathForRessources];
            }

            return (resourceIdentifier, extension);
        }

        public void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl) {
            responseLength = _length;
            redirectUrl = null;

            response.StatusCode = (int) System.Net.HttpStatusCode.OK;
            response.StatusText = "OK";
            response.MimeType = _mimeType;
        }

        public bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback) {
            callback.Dispose();
            if (_stream == null) {
                bytesRead = 0;
                return false;
            }

            // Fills one browser buffer per call; the response ends when a read returns 0 bytes.
            var buffer = new byte[dataOut.Length];
            bytesRead = _stream.Read(buffer, 0, buffer.Length);
            dataOut.Write(buffer, 0, buffer.Length);

            return bytesRead > 0;
        }

        public bool CanGetCookie(Cookie cookie) {
            return true;
        }

        public bool CanSetCookie(Cookie cookie) {
            return true;
        }

        /// <summary>
        /// There is nothing to stop here: the stream is opened only in ProcessRequest and closed in
        /// Dispose.
        /// </summary>
        public void Cancel() {}

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                _stream?.Close();
            }
        }

        ~EmbeddedFileResourceHandler() {
            Dispose(false);
        }
    }
}
