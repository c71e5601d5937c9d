using System;
using System.CodeDom.Compiler;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Entities
{
    [GeneratedCode("CSharp_DbContext_Types_EF6","0")]
    public class EFUserLoginAttempt : IUserLoginAttempt
    {
        public string Username { get; set; }

        public DateTimeOffset LastAttemptTime { get; set; }

        public int FailedLoginAttempts { get; set; }
    }
}
