/*
 * Turns a user's database entity rows into AccessibleDatabase models. The constructor stores a
 * context, a repository and the rows. ToPermissionObjects sorts the rows, converts each row's
 * Database through the repository, and converts its DefaultPeriod through the context. It returns
 * a materialised list, so the models are built once per call.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Entities;

namespace Dorlavex.Master.Models.Permissions
{
    /// <summary>
    /// A user's UserDatabases rows (with Database and DefaultPeriod loaded), turned into models.
    /// </summary>
    internal class UserDatabasesCollection
    {
        /// <summary>
        /// The list is stored by reference and not copied. Every row needs its Database loaded;
        /// DefaultPeriod only needs to be loaded where it is set, because a null period stays null.
        /// </summary>
        public UserDatabasesCollection(IInternalDefinedPeriodContext definedPeriodContext, IDatabaseRepository databaseRepository, List<EFUserDatabase> userDatabases)
        {
            DefinedPeriodContext = definedPeriodContext;
            DatabaseRepository = databaseRepository;
            UserDatabases = userDatabases;
        }

        private IInternalDefinedPeriodContext DefinedPeriodContext { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        /// <summary>
        /// OrderBy is stable, so rows with equal Sequence keep their list order. For example,
        /// Sequences 2, null, 1 give 1, 2, null.
        /// </summary>
        private List<EFUserDatabase> UserDatabases { get; }

        /// <summary>
        /// In the user's own database order (Sequence), unsequenced rows last.
        /// </summary>
        public IEnumerable<AccessibleDatabase> ToPermissionObjects() =>
            UserDatabases
                .OrderBy(ud => ud.Sequence ?? int.MaxValue)
                .Select(ud => new AccessibleDatabase(
                    DatabaseRepository.CreateModelFromEntity(ud.Database),
                    ud.DefaultPeriod is null ? null : DefinedPeriodContext.CreateModelFromEntity(ud.DefaultPeriod)))
                .ToList();
    }
}
