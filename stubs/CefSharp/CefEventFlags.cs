// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System;

namespace CefSharp
{
    [Flags]
    public enum CefEventFlags : uint
    {
        None = 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3
    }
}
