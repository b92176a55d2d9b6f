// Stand-in for the registration client library (not published): reads the registrations from the JSON file that App.config's RegistrationFile names.
using System;
using System.Collections.Generic;

namespace Evvovik.Registration
{
    public class RegisteredServiceDto
    {
        public Guid UniqueId { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool Running { get; set; }

        public string Version { get; set; }

        public DateTime Createdate { get; set; }

        public DateTime? LastModified { get; set; }

        public Guid ServiceTypeId { get; set; }

        public string Fingerprint { get; set; }

        public List<RegisteredServiceAddress> Addresses { get; set; } = new List<RegisteredServiceAddress>();
    }
}
