using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Evvovik.Tray.WinForms.Configuration
{
	/// <summary>
	///   Service for read only access to configuration stored in the .config file through DI.
	/// </summary>
	public class ConfigurationService : IConfigurationService
	{
		public IEnumerable<string> ServicesToHide { get; } = new List<string>();

		/// <summary>
		///   Initializes new instance of the <see cref="ConfigurationService" />.
		/// </summary>
		public ConfigurationService()
		{
			// A missing or blank setting keeps ServicesToHide as an empty list.
			string servicesToHide = ConfigurationManager.AppSettings["ServicesToHide"];
			if (!string.IsNullOrWhiteSpace(servicesToHide))
			{
				// Either separator works, and empty entries are dropped: "A; B,,C" gives A, B, C.
				ServicesToHide = servicesToHide.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(s => s.Trim())
					.ToList();
			}
		}
	}
}
