// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System;

namespace CefSharp
{
    public class IsBrowserInitializedChangedEventArgs : EventArgs
    {
        public bool IsBrowserInitialized { get; }

        public IsBrowserInitializedChangedEventArgs(bool isBrowserInitialized)
        {
            IsBrowserInitialized = isBrowserInitialized;
        }
    }
}
