/*
 * Exercises SessionAuthorizationCache, which answers IsValid for a session token from the tokens
 * added for a user, and calls the supplied lookup for the stored session only when the token is
 * not cached. GetForOrg hands out one cache per organisation ID and keeps it, so each test takes a
 * cache for a new random organisation to avoid seeing another test's tokens.
 */
using System;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.Master.Security;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// Whether a signed-in session token still authorises requests: the per-organisation cache, with the stored session as fallback.
    /// </summary>
    public class SessionAuthorizationCacheTests
    {
        private static SessionAuthorizationCache NewCache() => SessionAuthorizationCache.GetForOrg(OrganisationID.Create(Guid.NewGuid()));

        /// <summary>
        /// A lookup that finds no stored session, so only cached tokens can pass.
        /// </summary>
        private static Func<Guid, Session> NoStoredSession => _ => null;

        [Fact]
        public void Started_session_is_valid_without_reading_the_store()
        {
            var cache = NewCache();
            var token = Guid.NewGuid();

            cache.AddOrUpdate(token, UserId.From(7));

            // The lookup throws if called, which proves a cached token is answered without it.
            Assert.True(cache.IsValid(token, _ => throw new InvalidOperationException("store read")));
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData(-5, false)]
        [InlineData(60, true)]
        public void Uncached_token_is_decided_by_the_stored_session_end(int? endInMinutes, bool valid)
        {
            var cache = NewCache();
            var token = Guid.NewGuid();
            // A null End means the session is still open; 5 minutes ago means it has ended, and an
            // hour ahead means it is open.
            var session = new Session { ID = token, UserID = 3, End = endInMinutes.HasValue ? DateTime.UtcNow.AddMinutes(endInMinutes.Value) : null };

            Assert.Equal(valid, cache.IsValid(token, _ => session));
            // An open session is cached after the first look-up.
            Assert.Equal(valid, cache.IsValid(token, NoStoredSession));
        }

        [Fact]
        public void Unknown_token_is_invalid()
        {
            Assert.False(NewCache().IsValid(Guid.NewGuid(), NoStoredSession));
        }

        [Fact]
        public void Ending_sessions_revokes_only_the_tokens_named()
        {
            var cache = NewCache();
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), other = Guid.NewGuid(), ended = Guid.NewGuid();
            cache.AddOrUpdate(a, UserId.From(1));
            cache.AddOrUpdate(b, UserId.From(1));
            cache.AddOrUpdate(other, UserId.From(2));
            cache.AddOrUpdate(ended, UserId.From(2));

            cache.RemoveForUser(UserId.From(1));
            cache.Remove(ended);

            // RemoveForUser drops both of user 1's tokens and Remove drops the one named token;
            // user 2's other token stays valid until ClearAll.
            Assert.False(cache.IsValid(a, NoStoredSession));
            Assert.False(cache.IsValid(b, NoStoredSession));
            Assert.False(cache.IsValid(ended, NoStoredSession));
            Assert.True(cache.IsValid(other, NoStoredSession));

            cache.ClearAll();
            Assert.False(cache.IsValid(other, NoStoredSession));
        }

        [Fact]
        public void Organisations_do_not_share_tokens()
        {
            var org = OrganisationID.Create(Guid.NewGuid());
            var token = Guid.NewGuid();

            SessionAuthorizationCache.GetForOrg(org).AddOrUpdate(token, UserId.From(1));

            // A second OrganisationID built from the same Guid gets the same cache, while a
            // different organisation does not see the token.
            Assert.Same(SessionAuthorizationCache.GetForOrg(org), SessionAuthorizationCache.GetForOrg(OrganisationID.Create(org.Value)));
            Assert.False(NewCache().IsValid(token, NoStoredSession));
        }

        [Fact]
        public void Session_principal_round_trips_through_its_stored_json()
        {
            var stored = new Principal("ops@example.org").ToJsonString();

            Assert.Equal("ops@example.org", Principal.FromJsonString(stored)?.Name);
            // A null stored value gives no principal rather than throwing.
            Assert.Null(Principal.FromJsonString(null));
        }
    }
}
