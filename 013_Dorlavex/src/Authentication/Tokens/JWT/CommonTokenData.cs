/*
 * Holds the user and tenant values GenerateToken writes into a JWT's subject and custom claims.
 */
using System;

namespace Dorlavex.Authentication.Tokens.JWT
{
    public class CommonTokenData
    {
        public int UserID { get; set; }

        public Guid UserGlobalId { get; internal set; }

        public bool IsPrivilegedUser { get; set; }

        public Guid InstanceUUID { get; set; }

        public Guid? CustomerUUID { get; set; }
    }
}
