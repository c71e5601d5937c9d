/*
 * Wraps a Guid as an organisation identifier, and Create maps Guid.Empty to the shared NONE
 * instance instead of building a new one.
 */
using CSharpFunctionalExtensions;
using System;

namespace Dorlavex.Identity
{
    public class OrganisationID : SimpleValueObject<Guid>
    {
        private OrganisationID(Guid value) : base(value)
        {
        }

        public static readonly OrganisationID NONE = new OrganisationID(Guid.Empty);

        public static OrganisationID? Create(Guid value)
        {
            return (value != Guid.Empty) ? new OrganisationID(value) : NONE;
        }
    }
}
