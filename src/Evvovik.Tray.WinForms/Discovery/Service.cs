using System;
using Evvovik.Registration;

namespace Evvovik.Tray.WinForms.Discovery
{
	/// <summary>
	///   BindingModel information about a service.
	/// </summary>
	internal class Service : IService
	{
		/// <inheritdoc />
		public Guid UniqueId { get; }

		/// <inheritdoc />
		public string Name { get; }

		/// <inheritdoc />
		public string DisplayName { get; }

		/// <inheritdoc />
		public bool Running { get; }

		/// <inheritdoc />
		public string Version { get; }

		/// <inheritdoc />
		public DateTime Createdate { get; }

		/// <inheritdoc />
		public DateTime? LastModified { get; }

		/// <inheritdoc />
		public Guid ServiceTypeId { get; }

		/// <inheritdoc />
		public IRegisteredServiceAddress Address { get; }

		/// <inheritdoc />
		public string Fingerprint { get; }

		/// <summary>
		///   Creates a new instance of <see cref="Service"/>.
		/// </summary>
		/// <param name="registeredService">The <see cref="RegisteredServiceDto"/> to use.</param>
		/// <param name="address">The <see cref="RegisteredServiceAddress"/> to use.</param>
		public Service(RegisteredServiceDto registeredService, IRegisteredServiceAddress address)
		{
			// Only registeredService is validated. address is stored exactly as passed in.
			if (registeredService == null)
			{
				throw new ArgumentNullException(nameof(registeredService));
			}

			// Values are copied once into get-only properties, so this object keeps a snapshot
			// that later changes to the DTO do not affect.
			UniqueId = registeredService.UniqueId;
			Name = registeredService.Name;
			DisplayName = registeredService.DisplayName;
			Running = registeredService.Running;
			Version = registeredService.Version;
			Createdate = registeredService.Createdate;
			LastModified = registeredService.LastModified;
			ServiceTypeId = registeredService.ServiceTypeId;
			// The fingerprint is taken from the DTO, not from the address.
			Fingerprint = registeredService.Fingerprint;
			Address = address;
		}
	}
}
