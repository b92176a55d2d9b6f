// Stand-in for the registration client library (not published): reads the registrations from the JSON file that App.config's RegistrationFile names.
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Evvovik.Registration
{
    /// <summary>
    /// Reads the registrations afresh on each call from the file that App.config's RegistrationFile
    /// names, relative to the program's folder.
    /// </summary>
    public class ServiceConsumer : IServiceConsumer
    {
        internal static string RegistrationFilePath
            => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["RegistrationFile"] ?? "registrations.json");

        public async Task<ServiceList> ListServices(CancellationToken cancellationToken = default)
        {
            using (var reader = new StreamReader(RegistrationFilePath))
            {
                var json = await reader.ReadToEndAsync().ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                return JsonConvert.DeserializeObject<ServiceList>(json);
            }
        }
    }
}
