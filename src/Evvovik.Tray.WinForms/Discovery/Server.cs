/*
 * Turns a reachable IP address, port and scheme into the server's base URI and its configuration
 * URI.
 */
using System;
using System.Net;

namespace Evvovik.Tray.WinForms.Discovery
{
	/// <summary>
	///   BindingModel discloses network information about a DiscoveryService.
	/// </summary>
	internal class Server : IServer
	{
		/// <inheritdoc />
		public string IP { get; private set; }

		/// <inheritdoc />
		public string Fingerprint { get; private set; }

		/// <inheritdoc />
		public Uri Uri { get; set; }

		/// <inheritdoc />
		public Uri ConfigurationLink { get; set; }

		public Server(IPAddress ip, string fingerprint, int port, string scheme)
		{
			IP = ip.ToString();
			Fingerprint = fingerprint;

			var ub = new UriBuilder
			{
				Scheme = scheme,
				Host = IP,
				Port = port
			};

			var uri = ub.Uri;
			ub.Path = "configuration";

			Uri = uri;
			ConfigurationLink = ub.Uri;
		}
	}
}
