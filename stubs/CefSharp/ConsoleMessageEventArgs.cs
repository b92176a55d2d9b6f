// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System;

namespace CefSharp
{
    public class ConsoleMessageEventArgs : EventArgs
    {
        public string Message { get; }

        public string Source { get; }

        public int Line { get; }

        public ConsoleMessageEventArgs(string message, string source, int line)
        {
            Message = message;
            Source = source;
            Line = line;
        }
    }
}
