using System;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace Evvovik.Example
{
	/// <summary>
	/// Shows the library calls that the tray app does not make. Arguments are claims as type=value,
	/// e.g. sub=2f1c0b7e-0d7a-4a8e-9a57-3c5a1f0e9b11 name=alice; without them sample claims are used.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			var claims = args.Length > 0
				? args.Select(a => a.Split(new[] { '=' }, 2)).Select(p => new Claim(p[0], p.Length > 1 ? p[1] : string.Empty))
				: new[] { new Claim("client_sub", "6b3f4a52-8a0e-4f2b-9f61-0c9e2d7a5b13"), new Claim("client_name", "sample-client") };
			var principal = new ClaimsPrincipal(new ClaimsIdentity(claims));

			Console.WriteLine($"TryGetUserId: {principal.TryGetUserId()?.ToString() ?? "(none)"}");
			Console.WriteLine($"TryGetUserName: {principal.TryGetUserName() ?? "(none)"}");
			try
			{
				Console.WriteLine($"GetUserId: {principal.GetUserId()}");
			}
			catch (InvalidOperationException e)
			{
				Console.WriteLine($"GetUserId: {e.Message}");
			}

			var query = QueryString.Empty
				.AddIfNotNull("user", principal.TryGetUserName())
				.AddIfNotNull("missing", null);
			Console.WriteLine($"QueryString: {query}");

			var settings = new WebApiSettings("https", 8443);
			Console.WriteLine($"WebApiSettings: {settings.Scheme}://localhost:{settings.Port}/{query}");
		}
	}
}
