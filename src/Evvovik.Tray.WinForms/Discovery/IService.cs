using System;
using Evvovik.Registration;

namespace Evvovik.Tray.WinForms.Discovery
{
	/// <summary>
	///   A registered service; its address is null when it is not running or not reachable.
	/// </summary>
	public interface IService
	{
		Guid UniqueId { get; }

		string Name { get; }

		string DisplayName { get; }

		bool Running { get; }

		string Version { get; }

		DateTime Createdate { get; }

		DateTime? LastModified { get; }

		Guid ServiceTypeId { get; }

		IRegisteredServiceAddress Address { get; }

		string Fingerprint { get; }
	}
}
