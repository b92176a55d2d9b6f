// Stand-in for Thinktecture.Net.NetworkInformation.Abstractions (not served): the type alone, as the container registers it.
namespace Thinktecture.Net.NetworkInformation
{
    /// <summary>
    /// Information about the network interfaces of this machine.
    /// </summary>
    public interface INetworkInterfaceInformation
    {
    }
}
