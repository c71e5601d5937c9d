/*
 * Stores an audit record for a rule. The command carries an AuditRule, and the handler serializes
 * it to JSON, stamps it with the current UTC time and the acting user's ID, and inserts it through
 * the audit log repository, all inside a tracing activity.
 */
using Newtonsoft.Json;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CommandHandlers;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Entities.Audit;
using Dorlavex.Rebates.Domain.QueryHandlers;
using Dorlavex.Rebates.Domain.Services;
using System;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    public class CreateAuditLogCommand
    {
        public CreateAuditLogCommand(AuditRule ruleAudit)
        {
            RuleAudit = ruleAudit;
        }

        public AuditRule RuleAudit { get; set; }
    }

    internal class CreateAuditLog : ICreateAuditLog
    {
        private const string ClassName = nameof(CreateAuditLog);
        
        private readonly IAuditLogRepository _auditLogRepository;
        private readonly IUser _user;

        public CreateAuditLog(IAuditLogRepository auditLogRepository, IUser user)
        {
            _auditLogRepository = auditLogRepository;
            _user = user;
        }


        public async Task HandleAsync(CreateAuditLogCommand command)
        {
            // The using declaration keeps the activity open until the method returns, so it covers
            // the insert.
            using var activity = Tracing.StartActivity(ClassName, nameof(HandleAsync));
            
            // ID 0 leaves the key to the repository's insert. Null properties are left out of the
            // JSON, so absent optional rule data adds no keys.
            var auditLog = new AuditLog()
            {
                ID = 0,
                CreatedAt = DateTime.UtcNow,
                RebateData = JsonConvert.SerializeObject(command.RuleAudit, new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore
                }),
                CreatedByUserID = _user.ID
            };

            await _auditLogRepository.InsertAsync(auditLog);
        }
    }
}
