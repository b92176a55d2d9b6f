namespace Evvovik.Net
{
    /// <summary>
    /// Creates sockets.
    /// </summary>
    public class SocketFactory : ISocketFactory
    {
    }
}
