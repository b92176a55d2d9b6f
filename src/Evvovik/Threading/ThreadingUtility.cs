namespace Evvovik.Threading
{
    /// <summary>
    /// Threading helpers.
    /// </summary>
    public class ThreadingUtility : IThreadingUtility
    {
    }
}
