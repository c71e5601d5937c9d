/*
 * Fetches a single Profile by its integer ID.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface IProfileContext
    {
        Profile GetByID(int id);
    }
}
