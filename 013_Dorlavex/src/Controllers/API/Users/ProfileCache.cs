/*
 * Holds Profile objects in a dictionary keyed by an integer.
 */
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Controllers.API.Users
{
    internal class ProfileCache
    {
        internal Dictionary<int, Profile> Profiles { get; set; }
    }
}
