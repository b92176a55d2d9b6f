// Stand-in for CefSharp (not served; Chromium is a renderer): shaped as CefSharp's public API, with the members this program uses.
using System.Threading;

namespace CefSharp
{
    /// <summary>
    /// Lets a resource handler resume its request from any thread.
    /// </summary>
    internal class Callback : ICallback
    {
        private readonly ManualResetEventSlim _done = new ManualResetEventSlim();

        public bool IsCancelled { get; private set; }

        public void Continue()
        {
            _done.Set();
        }

        public void Cancel()
        {
            IsCancelled = true;
            _done.Set();
        }

        /// <summary>
        /// Handlers dispose the callback right after Continue; the wait stays usable.
        /// </summary>
        public void Dispose()
        {
        }

        public bool Wait(int millisecondsTimeout)
        {
            return _done.Wait(millisecondsTimeout) && !IsCancelled;
        }
    }
}
