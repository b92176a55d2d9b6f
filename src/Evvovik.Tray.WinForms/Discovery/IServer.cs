using System;

namespace Evvovik.Tray.WinForms.Discovery
{
	/// <summary>
	///   A reachable registration server.
	/// </summary>
	public interface IServer
	{
		string IP { get; }

		string Fingerprint { get; }

		Uri Uri { get; }

		Uri ConfigurationLink { get; }
	}
}
