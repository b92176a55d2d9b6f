/*
 * Event arguments for BeforeCreate. They carry the configuration being built, so handlers can add
 * registrations without holding their own reference to it.
 */
using System;

namespace Evvovik
{
    public class InstanceManagerConfigurationEventArgs : EventArgs
    {
        public IInstanceManagerConfiguration Configuration { get; }

        public InstanceManagerConfigurationEventArgs(IInstanceManagerConfiguration configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            Configuration = configuration;
        }
    }
}
