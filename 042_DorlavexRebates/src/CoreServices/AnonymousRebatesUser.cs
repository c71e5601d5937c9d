/*
 * Stands in for a user with no identity: reading either property throws InvalidOperationException.
 */
using System;

namespace Dorlavex.Rebates.CoreServices
{
    internal class AnonymousRebatesUser : IUser
    {
        public int ID { get => throw new InvalidOperationException(); }
        public string Username { get => throw new InvalidOperationException(); }
    }
}
