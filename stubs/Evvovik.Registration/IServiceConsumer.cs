// Stand-in for the registration client library (not published): reads the registrations from the JSON file that App.config's RegistrationFile names.
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Registration
{
    /// <summary>
    /// Lists the registration servers and the services registered with them.
    /// </summary>
    public interface IServiceConsumer
    {
        Task<ServiceList> ListServices(CancellationToken cancellationToken = default);
    }
}
