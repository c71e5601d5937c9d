using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.Services
{
    /// <summary>
    /// Stores the inclusions of rules.
    /// </summary>
    public interface IInclusionRepository : IRestrictionRepository
    {
    }
}
