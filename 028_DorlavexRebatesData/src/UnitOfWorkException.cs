/*
 * Raised by the unit of work when Commit or Rollback is called before any session has begun.
 */
using System;

namespace Dorlavex.Rebates.Data
{
    public class UnitOfWorkException : Exception
    {
        public UnitOfWorkException(string message) : base(message)
        {
        }
    }
}
