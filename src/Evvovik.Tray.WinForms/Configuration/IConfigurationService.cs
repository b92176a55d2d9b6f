using System.Collections.Generic;

namespace Evvovik.Tray.WinForms.Configuration
{
	/// <summary>
	///   Read only access to the configuration stored in the .config file.
	/// </summary>
	public interface IConfigurationService
	{
		/// <summary>
		///   Names of the services that are not shown.
		/// </summary>
		IEnumerable<string> ServicesToHide { get; }
	}
}
