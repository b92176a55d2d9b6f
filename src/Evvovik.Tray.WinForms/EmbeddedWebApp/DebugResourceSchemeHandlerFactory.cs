/*
 * Creates a DebugFileResourceHandler for each request and watches every web root folder, so that
 * open browser windows reload when files there change. Each watcher event raises
 * LoadedRessourceInvalidated. A handler attached in the constructor throttles bursts of these
 * events and then reloads each open ChromiumFormBase on its own UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using Evvovik.Tray.WinForms.Forms;

namespace Evvovik.Tray.WinForms.EmbeddedWebApp {
    public class DebugResourceSchemeHandlerFactory : ISchemeHandlerFactory {
        private readonly IReadOnlyDictionary<string, string> _hostWebRootDirectories;
        private readonly object _throttleLock = new object();
        private Task _throttle;

        public event Action LoadedRessourceInvalidated;

        public DebugResourceSchemeHandlerFactory(IReadOnlyDictionary<string, string> hostWebRootDirectories) {
            _hostWebRootDirectories = hostWebRootDirectories;

            // One recursive watcher per root folder; file writes, size changes, renames, creation
            // and deletion all count as changes.
            foreach (string directory in hostWebRootDirectories.Values) {
                var fileWatcher = new FileSystemWatcher {
                    Path = Path.GetFullPath(directory),
                    IncludeSubdirectories = true,
                    EnableRaisingEvents = true,
                    Filter = "*.*",
                    NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName
                };
                fileWatcher.Changed += (sender, args) => { LoadedRessourceInvalidated?.Invoke(); };
                fileWatcher.Renamed += (sender, args) => { LoadedRessourceInvalidated?.Invoke(); };
                fileWatcher.Created += (sender, args) => { LoadedRessourceInvalidated?.Invoke(); };
                fileWatcher.Deleted += (sender, args) => { LoadedRessourceInvalidated?.Invoke(); };
            }

            LoadedRessourceInvalidated += async () => {
                Task throttle;
                // The lock makes checking and starting the delay one atomic step across watcher
                // threads. Example: a save that raises three events within 100 ms starts a single
                // 500 ms delay; the later two events return here, and one reload follows.
                lock (_throttleLock) {
                    if (_throttle != null && !_throttle.IsCompleted) {
                        return;
                    }

                    _throttle = throttle = Task.Delay(500);
                }
                await throttle;

                foreach (Form form in Application.OpenForms) {
                    if (form is ChromiumFormBase chromiumForm) {
                        // Watcher events run on pool threads, so Reload is marshalled to the
                        // form's thread with Invoke.
                        chromiumForm.Invoke(new Action(() => chromiumForm.Reload()));
                    }
                }
            };
        }

        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request) {
            return new DebugFileResourceHandler(_hostWebRootDirectories);
        }
    }
}
