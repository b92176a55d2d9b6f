// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CefSharp.WinForms
{
    /// <summary>
    /// Shows what it loads as text and runs no script. Its console line calls the registered host
    /// objects as the page's script would: name.method(arg, ...) with JSON arguments.
    /// </summary>
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly ListBox _view;
        private readonly TextBox _console;
        private readonly Dictionary<string, object> _boundObjects = new Dictionary<string, object>();
        private readonly SynchronizationContext _uiContext;

        public string Address { get; private set; }

        public IKeyboardHandler KeyboardHandler { get; set; }

        public IRenderProcessMessageHandler RenderProcessMessageHandler { get; set; }

        public BrowserSettings BrowserSettings { get; set; } = new BrowserSettings();

        public bool IsBrowserInitialized { get; private set; }

        public bool CanExecuteJavascriptInMainFrame { get; private set; }

        internal IFrame MainFrame { get; }

        public event EventHandler<IsBrowserInitializedChangedEventArgs> IsBrowserInitializedChanged;

        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public ChromiumWebBrowser(string address)
        {
            // Control's constructor installs the Windows Forms context of the thread that creates it.
            _uiContext = SynchronizationContext.Current;
            Address = address;
            MainFrame = new Frame(this);
            _view = new ListBox { HorizontalScrollbar = true, IntegralHeight = false, Dock = DockStyle.Fill };
            _console = new TextBox { Dock = DockStyle.Bottom };
            _view.KeyDown += OnKeyDown;
            _console.KeyDown += OnKeyDown;
            Controls.Add(_view);
            Controls.Add(_console);
        }

        public void RegisterJsObject(string name, object objectToBind, BindingOptions options = null)
        {
            // The options are ignored here, and CallBoundObject accepts a method's own name or its
            // camel-cased form regardless; CefSharp applies BindingOptions to the bound names.
            _boundObjects[name] = objectToBind;
        }

        public void RegisterAsyncJsObject(string name, object objectToBind, BindingOptions options = null)
        {
            // Stored exactly as RegisterJsObject stores it; in CefSharp the async binding makes
            // each method return a promise to the page.
            _boundObjects[name] = objectToBind;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (IsBrowserInitialized)
                return;

            IsBrowserInitialized = true;
            IsBrowserInitializedChanged?.Invoke(this, new IsBrowserInitializedChangedEventArgs(true));
            Load(Address);
        }

        public void Load(string url)
        {
            Address = url;
            CanExecuteJavascriptInMainFrame = false;
            Task.Run(() => Navigate(url));
        }

        private void Navigate(string url)
        {
            int status;
            string mimeType, text;
            try
            {
                var uri = new Uri(url);
                var scheme = Cef.Schemes.FirstOrDefault(s => string.Equals(s.SchemeName, uri.Scheme, StringComparison.OrdinalIgnoreCase));
                if (scheme != null)
                    (status, mimeType, text) = RequestFromHandler(scheme, url);
                else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    (status, mimeType, text) = RequestFromServer(uri);
                else
                    throw new NotSupportedException($"No handler for the scheme {uri.Scheme}.");
            }
            catch (Exception e)
            {
                Show($"failed to load {url}: {e.GetBaseException().Message}");
                return;
            }

            Show($"loaded {url}: {status} {mimeType}{Environment.NewLine}{text}");
            if (status < 200 || status > 299)
                return;

            // Unlike CefSharp, which raises FrameLoadEnd with whatever HTTP status the load ended
            // with, this stub raises it and OnContextCreated only for 2xx statuses, and with a
            // null browser.
            CanExecuteJavascriptInMainFrame = true;
            RenderProcessMessageHandler?.OnContextCreated(this, null, MainFrame);
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(null, MainFrame, status));
        }

        /// <summary>
        /// Drives the scheme's resource handler as Chromium does.
        /// </summary>
        private (int, string, string) RequestFromHandler(CefCustomScheme scheme, string url)
        {
            var request = new Request(url);
            using (var handler = scheme.SchemeHandlerFactory.Create(null, MainFrame, scheme.SchemeName, request))
            {
                var callback = new Callback();
                if (!handler.ProcessRequest(request, callback) || !callback.Wait(30000))
                    throw new InvalidOperationException("The request was refused.");

                var response = new Response();
                handler.GetResponseHeaders(response, out _, out _);

                var buffer = new byte[64 * 1024];
                var content = new MemoryStream();
                using (var dataOut = new MemoryStream(buffer))
                {
                    while (handler.ReadResponse(dataOut, out var bytesRead, new Callback()))
                    {
                        content.Write(buffer, 0, bytesRead);
                        dataOut.Position = 0;
                    }
                }

                return (response.StatusCode, response.MimeType, Encoding.UTF8.GetString(content.ToArray()));
            }
        }

        private static (int, string, string) RequestFromServer(Uri uri)
        {
            using (var client = new HttpClient())
            using (var response = client.GetAsync(uri).GetAwaiter().GetResult())
            {
                return ((int)response.StatusCode, response.Content.Headers.ContentType?.MediaType, response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            }
        }

        /// <summary>
        /// Appends a line to the text area (a list of lines) on the UI thread, writes it to standard output and raises it as ConsoleMessage.
        /// </summary>
        internal void Show(string line)
        {
            Console.WriteLine(line);
            ConsoleMessage?.Invoke(this, new ConsoleMessageEventArgs(line, Address, 0));
            _uiContext.Post(_ => Append(line), null);
        }

        private void Append(string text)
        {
            if (IsDisposed)
                return;

            foreach (var line in text.Split('\n'))
                _view.Items.Add(line.TrimEnd('\r'));
            _view.TopIndex = _view.Items.Count - 1;
        }

        internal void FocusConsole()
        {
            _uiContext.Post(_ => _console.Focus(), null);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (sender == _console && e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                var line = _console.Text;
                _console.Clear();
                Show("> " + line);
                // Chromium calls bound objects off the UI thread.
                Task.Run(() => Show(CallBoundObject(line)));
                return;
            }

            if (KeyboardHandler == null)
                return;

            // Only RawKeyDown reaches the handler, with native key code 0 and a null browser;
            // CefSharp also reports KeyUp and Char events.
            var modifiers = (e.Shift ? CefEventFlags.ShiftDown : 0) | (e.Control ? CefEventFlags.ControlDown : 0) | (e.Alt ? CefEventFlags.AltDown : 0);
            var isKeyboardShortcut = false;
            e.Handled = KeyboardHandler.OnPreKeyEvent(this, null, KeyType.RawKeyDown, (int)e.KeyCode, 0, modifiers, e.Alt, ref isKeyboardShortcut)
                || KeyboardHandler.OnKeyEvent(this, null, KeyType.RawKeyDown, (int)e.KeyCode, 0, modifiers, e.Alt);
        }

        private string CallBoundObject(string line)
        {
            var match = Regex.Match(line, @"^\s*(?:window\.)?(\w+)\.(\w+)\((.*)\)\s*;?\s*$");
            if (!match.Success)
                return "expected name.method(arg, ...)";

            var name = match.Groups[1].Value;
            var methodName = match.Groups[2].Value;
            if (!_boundObjects.TryGetValue(name, out var target))
                return $"{name} is not defined";

            try
            {
                var args = JArray.Parse("[" + match.Groups[3].Value + "]");
                var method = target.GetType().GetMethods().FirstOrDefault(m =>
                    (m.Name == methodName || char.ToLowerInvariant(m.Name[0]) + m.Name.Substring(1) == methodName) && m.GetParameters().Length == args.Count);
                if (method == null)
                    return $"{name}.{methodName} is not a function of {args.Count} arguments";

                var result = method.Invoke(target, method.GetParameters().Select((p, i) => args[i].ToObject(p.ParameterType)).ToArray());
                return JsonConvert.SerializeObject(result);
            }
            catch (Exception e)
            {
                return (e is TargetInvocationException ? e.InnerException : e).Message;
            }
        }
    }
}
