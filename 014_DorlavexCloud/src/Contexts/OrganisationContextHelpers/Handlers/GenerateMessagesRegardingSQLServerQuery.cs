using System.Collections.Generic;
using CQS = Shared.CQS;
using Shared.Validation;

namespace Dorlavex.Cloud.Contexts.OrganisationContextHelpers.Handlers
{
    /// <summary>
    /// Query for Building a collection of messages regarding SQL Server data around databases
    /// </summary>
    internal class GenerateMessagesRegardingSQLServerQuery : CQS.IQuery<List<Message>>
    {
        /// <summary>
        /// Null when the server could not be found; the handler then reports SERVER_NOT_FOUND.
        /// </summary>
        internal Entities.SqlServer SqlServer { get; set; }

        /// <summary>
        /// Must be set whenever SqlServer is not null, because every check after the server check
        /// reads it.
        /// </summary>
        internal Models.Organisation Organisation { get; set; }
    }
}
