using System;
using System.Linq;
using System.Security.Claims;

namespace Evvovik
{

	public static class ClaimsPrincipalExtensions
	{
		/// <summary>Get the user id from a <see cref="ClaimsPrincipal" />, which can be subject of the client, depending on whether its authentication *on behalf of a user* or *as a client*.</summary>
		public static Guid GetUserId(this ClaimsPrincipal principal)
		{
			// A null principal throws here, while TryGetUserId would just return null.
			if (principal == null) throw new ArgumentNullException(nameof(principal));

			var userId = principal.TryGetUserId();
			if (!userId.HasValue) throw new InvalidOperationException("The claims principal has no user id.");
			return userId.Value;
		}

		/// <summary>Try to get the user id from a <see cref="ClaimsPrincipal" />, which can be subject of the client, depending on whether its authentication *on behalf of a user* or *as a client*.</summary>
		public static Guid? TryGetUserId(this ClaimsPrincipal principal)
		{
			// A user subject wins over a client subject when both claims are present.
			Claim claim = principal?.FindFirst(c => c.Type == "sub");
			claim ??= principal?.FindFirst(c => c.Type == "client_sub");

			// A claim whose value is not a Guid counts as no user id; the client subject is not
			// tried in that case.
			if (claim != null && Guid.TryParse(claim.Value, out Guid id))
				return id;

			return null;
		}

		/// <summary>Try to get the user name from a <see cref="ClaimsPrincipal" />, which can be subject of the client, depending on whether its authentication *on behalf of a user* or *as a client*.</summary>
		public static string TryGetUserName(this ClaimsPrincipal principal)
		{
			// The name claim follows the subject kind: a "sub" claim selects "name", otherwise
			// "client_name" is read.
			string claimName = principal?.FindFirst(c => c.Type == "sub") != null ? "name" : "client_name";
			Claim claim = principal?.FindFirst(c => c.Type == claimName);
			return claim?.Value;
		}
	}

}
