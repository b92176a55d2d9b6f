/*
 * Checks the claim helpers on ClaimsPrincipal, the query string builder that skips nulls, and the
 * scheme check of WebApiSettings, each with small hand-built inputs.
 */
using System;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace Evvovik.Tests
{
    public class ClaimsAndQueryStringTests
    {
        private static readonly Guid User = Guid.NewGuid();
        private static readonly Guid Client = Guid.NewGuid();

        /// <summary>
        /// The identity gets no authentication type, so IsAuthenticated is false; these assertions
        /// hold only because the helpers read the claims anyway.
        /// </summary>
        private static ClaimsPrincipal Principal(params (string Type, string Value)[] claims)
        {
            var identity = new ClaimsIdentity();
            foreach (var claim in claims)
                identity.AddClaim(new Claim(claim.Type, claim.Value));
            return new ClaimsPrincipal(identity);
        }

        [Fact]
        public void A_user_subject_wins_over_a_client_subject()
        {
            var principal = Principal(("client_sub", Client.ToString()), ("sub", User.ToString()), ("name", "alice"), ("client_name", "tool"));

            Assert.Equal(User, principal.GetUserId());
            Assert.Equal("alice", principal.TryGetUserName());
        }

        [Fact]
        public void A_client_subject_is_used_without_a_user_subject()
        {
            var principal = Principal(("client_sub", Client.ToString()), ("name", "alice"), ("client_name", "tool"));

            Assert.Equal(Client, principal.TryGetUserId());
            Assert.Equal("tool", principal.TryGetUserName());
        }

        [Fact]
        public void A_subject_that_is_no_guid_gives_no_user_id()
        {
            // client_sub holds a valid GUID here, yet TryGetUserId gives null. A sub claim that
            // fails to parse does not fall back to client_sub, and GetUserId throws instead.
            var principal = Principal(("sub", "not-a-guid"), ("client_sub", Client.ToString()));

            Assert.Null(principal.TryGetUserId());
            Assert.Throws<InvalidOperationException>(() => principal.GetUserId());
            Assert.Throws<ArgumentNullException>(() => ((ClaimsPrincipal)null).GetUserId());
            Assert.Null(((ClaimsPrincipal)null).TryGetUserId());
        }

        [Fact]
        public void AddIfNotNull_skips_only_null()
        {
            // Only the null value is dropped: "b" with an empty string still gives "b=", and the
            // space in "x y" is escaped as %20.
            var query = QueryString.Empty.AddIfNotNull("a", null).AddIfNotNull("b", "").AddIfNotNull("c", "x y");

            Assert.Equal("?b=&c=x%20y", query.Value);
        }

        [Fact]
        public void WebApiSettings_requires_a_scheme()
        {
            Assert.Throws<ArgumentNullException>(() => new WebApiSettings(null, 80));
        }
    }
}
