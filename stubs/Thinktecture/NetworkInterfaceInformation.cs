// Stand-in for Thinktecture.Net.NetworkInformation (not served): the type alone, as the container registers it.
namespace Thinktecture.Net.NetworkInformation.Adapters
{
    /// <summary>
    /// Information about the network interfaces of this machine.
    /// </summary>
    public class NetworkInterfaceInformation : INetworkInterfaceInformation
    {
    }
}
