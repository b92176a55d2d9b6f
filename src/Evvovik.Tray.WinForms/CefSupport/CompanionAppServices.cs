/*
 * Holds the services the companion page receives as JSON and is built only through the copying
 * factory.
 */
using System.Collections.Generic;

using Evvovik.Tray.WinForms.Discovery;

namespace Evvovik.Tray.WinForms.CefSupport
{
	/// <summary>
	///   What the companion page receives as JSON.
	/// </summary>
	public class CompanionAppServices
	{
		public IList<IService> Services { get; }

		private CompanionAppServices(IList<IService> services)
		{
			Services = services;
		}

		public static CompanionAppServices MakeFromServices(IList<IService> services)
		{
			// The list is copied, so later changes to the caller's list do not reach the page.
			return new CompanionAppServices(new List<IService>(services));
		}
	}
}
