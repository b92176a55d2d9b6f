namespace Evvovik.Net
{
    /// <summary>
    /// Subnet calculations for the local network.
    /// </summary>
    public interface ISubnet
    {
    }
}
