/*
 * Exposes an authorisation user through one read-only property.
 */
namespace Dorlavex.Master.Entities
{
    public interface IAuthorisationUserProvider
    {
        IAuthorisationUser AuthorisationUser { get; }
    }
}
