namespace Evvovik.Threading
{
    /// <summary>
    /// Creates tasks that run periodically.
    /// </summary>
    public interface IPeriodicTaskFactory
    {
    }
}
