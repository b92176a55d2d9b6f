/*
 * Holds a fixed scheme and port; the constructor rejects a null scheme but accepts any port.
 */
using System;

namespace Evvovik
{

	public class WebApiSettings
	{
		/// <summary>
		/// http, https
		/// </summary>
		public string Scheme { get; }

		public int Port { get; }

		public WebApiSettings(string scheme, int port)
		{
			Scheme = scheme ?? throw new ArgumentNullException(nameof(scheme));
			Port = port;
		}
	}

}
