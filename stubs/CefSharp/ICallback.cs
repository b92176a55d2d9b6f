// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System;

namespace CefSharp
{
    public interface ICallback : IDisposable
    {
        void Continue();

        void Cancel();
    }
}
