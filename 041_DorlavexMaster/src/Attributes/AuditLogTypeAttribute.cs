/*
 * Attribute that stores one string, given at the point of use, as the read-only Value.
 */
using System;

namespace Dorlavex.Master.Attributes
{
    public class AuditLogTypeAttribute : Attribute
    {
        public AuditLogTypeAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
