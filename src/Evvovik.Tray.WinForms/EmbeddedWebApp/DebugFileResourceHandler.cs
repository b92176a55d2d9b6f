/*
 * Serves browser requests from folders on disk, picking the folder by the request's host name.
 * ProcessRequest maps the URL to a file, opens it on a worker thread and records its length and
 * MIME type. The browser then calls GetResponseHeaders, which reports those values with caching
 * turned off, and ReadResponse, which copies the stream out. Requests for unknown hosts or missing
 * files are declined.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using CefSharp;

namespace Evvovik.Tray.WinForms.EmbeddedWebApp {
    internal class DebugFileResourceHandler : IResourceHandler {
        /// <summary>
        /// Maps a lowercase host name to its web root folder; a host that is not in this map is
        /// never served.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> _hostWebRootDirectories;
        private Stream _stream;
        private string _mimeType;
        private long _length = 0;

        public DebugFileResourceHandler(IReadOnlyDictionary<string, string> hostWebRootDirectories) {
            _hostWebRootDirectories = hostWebRootDirectories;
        }

        public bool ProcessRequest(IRequest request, ICallback callback) {
            var uri = new Uri(request.Url);
            var authority = uri.Host.ToLowerInvariant();
            // The root path maps to index.html and doubled slashes collapse; for example, a path
            // of //css/app.css becomes /css/app.css.
            var resourceFilePath = (uri.AbsolutePath == "/" ? "index.html" : uri.AbsolutePath).Replace("//", "/");

            // It's possible that last segment is a directory so check and re-write path accordingly
            var extension = Path.GetExtension(resourceFilePath);

            // A path with no extension that is not an existing file in the host's folder is treated
            // as a client-side route and answered with index.html.
            if (!(_hostWebRootDirectories.TryGetValue(authority, out var webRoot) && File.Exists(Path.Combine(webRoot, resourceFilePath.Trim('/'))))
                && string.IsNullOrEmpty(extension)) {
                // Example: /settings/general has no extension and no such file exists, so
                // index.html is served and the page handles the route. An unknown host also takes
                // this branch but is declined below.
                resourceFilePath = "index.html";

                //now that the path has changed we need to get the new extension
                extension = Path.GetExtension(resourceFilePath);
            }

            resourceFilePath = resourceFilePath.Trim('/');

            // Builds the lookup form: outer slashes removed, slashes turned into backslashes and
            // the text lowercased, so css/App.css becomes css\app.css.
            var resourceFilePathForFileStream = resourceFilePath.Replace("/", "\\").ToLowerInvariant();
            if (_hostWebRootDirectories.TryGetValue(authority, out var baseDirectory)) {
                var file = Path.Combine(baseDirectory, resourceFilePathForFileStream);

                if (File.Exists(file)) {
                    // ProcessRequest returns true at once and the file is opened on the thread
                    // pool. The browser waits for callback.Continue before it asks for headers, so
                    // _length and _mimeType must be set before that call.
                    Task.Run(() => {
                        using (callback) {
                            try {
                                _stream = File.OpenRead(file);
                            } catch (IOException) {
                                // e.g. locked by an editor while it saves: the request is cancelled, not left waiting.
                                callback.Cancel();
                                return;
                            }
                            _length = _stream == null ? 0 : _stream.Length;
                            _mimeType = ResourceHandler.GetMimeType(extension);

                            callback.Continue();
                        }
                    });

                    return true;
                }
            }

            // The callback is disposed because no Continue will follow; returning false tells the
            // browser the request is not handled.
            callback.Dispose();
            return false;
        }

        public void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl) {
            responseLength = _length;
            redirectUrl = null;

            response.StatusCode = 200;
            response.StatusText = "OK";
            response.MimeType = _mimeType;
            // Caching is turned off, so a reload after an edit reads the file again.
            response.ResponseHeaders = new NameValueCollection {
                {"Cache-Control", "no-cache, no-store, must-revalidate"}
            };
        }

        public bool ReadResponse(Stream dataOut, out int bytesRead, ICallback callback) {
            // Data is returned synchronously, so the callback for deferred reads is released at
            // once.
            callback.Dispose();

            // A missing stream (never opened, already finished or cancelled) ends the response.
            if (_stream == null) {
                bytesRead = 0;
                return false;
            }

            var buffer = new byte[dataOut.Length];
            bytesRead = _stream.Read(buffer, 0, buffer.Length);
            dataOut.Write(buffer, 0, buffer.Length);

            var readSomething = bytesRead > 0;

            // The stream is closed and cleared once a read returns at least the file's full
            // length; later calls then end the response.
            if (bytesRead < _stream.Length) { return readSomething; }
            _stream.Close();
            _stream = null;

            return readSomething;
        }

        public bool CanGetCookie(Cookie cookie) {
            return true;
        }

        public bool CanSetCookie(Cookie cookie) {
            return true;
        }

        public void Cancel() {
            _stream?.Close();
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                _stream?.Close();
            }
        }

        ~DebugFileResourceHandler() {
            Dispose(false);
        }
    }
}
