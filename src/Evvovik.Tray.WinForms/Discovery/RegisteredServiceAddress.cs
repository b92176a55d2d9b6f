using System;
using Evvovik.Registration;

namespace Evvovik.Tray.WinForms.Discovery
{
	/// <summary>
	///   BindingModel discloses network information about a service.
	/// </summary>
	internal class RegisteredServiceAddress : IRegisteredServiceAddress
	{
		/// <inheritdoc />
		public string IpAddress { get; }

		/// <inheritdoc />
		public string NetworkAddress { get; }

		/// <inheritdoc />
		public string HostName { get; }

		/// <inheritdoc />
		public string ServerUrl { get; }

		/// <inheritdoc />
		public string ApiLink { get; }

		/// <inheritdoc />
		public string ConfigurationLink { get; }

		/// <inheritdoc />
		public string MacAddress { get; }

		/// <summary>
		/// Creates a new instance of <see cref="RegisteredServiceAddress"/>.
		/// </summary>
		/// <param name="registeredServiceAddress">The <see cref="Evvovik.Registration.RegisteredServiceAddress"/> to use.</param>
		public RegisteredServiceAddress(Evvovik.Registration.RegisteredServiceAddress registeredServiceAddress)
		{
			// Fail at construction so the wrapper never exists without its source.
			if (registeredServiceAddress == null)
			{
				throw new ArgumentNullException(nameof(registeredServiceAddress));
			}

			// Each value is read once here. The get-only properties keep this snapshot even if the
			// source object changes later.
			IpAddress = registeredServiceAddress.IpAddress;
			NetworkAddress = registeredServiceAddress.NetworkAddress;
			HostName = registeredServiceAddress.HostName;
			ServerUrl = registeredServiceAddress.ServerUrl;
			ApiLink = registeredServiceAddress.ApiLink;
			ConfigurationLink = registeredServiceAddress.ConfigurationLink;
			MacAddress = registeredServiceAddress.MacAddress;
		}
	}
}
