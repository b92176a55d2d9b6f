namespace Evvovik.Net
{
    /// <summary>
    /// Creates sockets.
    /// </summary>
    public interface ISocketFactory
    {
    }
}
