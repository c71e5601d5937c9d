/*
 * Maps an EFUser entity to an IAuthorisationRequestor.
 */
using Dorlavex.SharedModels;

namespace Dorlavex.Master.Entities
{
    public interface IEFUserToAuthorisationRequestorMapper
    {
        IAuthorisationRequestor Map(EFUser user);
    }
}
