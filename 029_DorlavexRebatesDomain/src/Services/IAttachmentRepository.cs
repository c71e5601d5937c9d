using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.Services
{
    /// <summary>
    /// Reads and removes the file attachments of rules.
    /// </summary>
    public interface IAttachmentRepository
    {
        Task DeleteByRuleIdAsync(int ruleId);
        Task<IEnumerable<Attachment>> GetByRuleIdAsync(int ruleId);
    }
}
