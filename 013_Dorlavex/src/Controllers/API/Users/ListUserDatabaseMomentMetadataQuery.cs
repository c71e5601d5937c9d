/*
 * Identifies one user's database and a period type, by integer ID, whose moments the handler
 * returns.
 */
using Dorlavex.Identity;
using Shared.CQS;
using System.Collections.Generic;
using Dorlavex.Database.Metadata;

namespace Dorlavex.Controllers.API.Users
{
    internal class ListUserDatabaseMomentMetadataQuery : IQuery<IEnumerable<Moment>>
    {
        public DatabaseId DatabaseId { get; set; }
        public int PeriodId { get; set; }
        public UserId UserId { get; set; }
    }
}
