/*
 * Lists a database's statements with their details, keeping only those the user's restriction
 * permits. The restriction is fetched once; then the stored statements plus generated placeholders
 * are loaded, and each is mapped and tested against the restriction by its top-level dimension.
 * Statements of type "Trial Balance" are kept whatever the restriction says.
 */
using System;
using Shared.CQS;
using System.Collections.Generic;
using System.Data.Entity;
using AutoMapper;
using Dorlavex.FS.Defaults;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Extensions;
using Dorlavex.SharedModels;
using System.Linq;
using Dorlavex.QueryModels;

namespace Dorlavex.FS.Handlers.GetStatementsWithDetailsByDatabaseID
{
    internal class GetStatementsWithDetailsByDatabaseIDHandler
        : IQueryHandler<GetStatementsWithDetailsByDatabaseIDQuery, IEnumerable<Models.StatementWithDetails>>
    {

        public GetStatementsWithDetailsByDatabaseIDHandler(DbSet<EFStatement> statementSet, IMapper mapper, IRestrictionsProvider restrictionsProvider)
        {
            StatementSet = statementSet ?? throw new ArgumentNullException(nameof(statementSet));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            RestrictionsProvider = restrictionsProvider ?? throw new ArgumentNullException(nameof(restrictionsProvider));
        }


        private IMapper Mapper { get; }
        private IRestrictionsProvider RestrictionsProvider { get; }
        private DbSet<EFStatement> StatementSet { get; }

        /// <inheritdoc />
        public IEnumerable<Models.StatementWithDetails> Handle(GetStatementsWithDetailsByDatabaseIDQuery query)
        {
            // Fetched once before the loop and reused for every statement.
            var restriction = RestrictionsProvider.GetRestrictionForUserAndDatabase(query.UserID, query.DatabaseID);

            var entityStatements = StatementSet
                .WhereIncludeDeleted(query.IncludeDeleted)
                .Where(s => s.DatabaseID == query.DatabaseID).ToList();

            entityStatements.AddRange(SystemStatements.GeneratePlaceholderStatements());

            var result = new List<Models.StatementWithDetails>();

            foreach (var entityStatement in entityStatements)
            {
                var statement = Mapper.Map<Models.Statement>(entityStatement);

                var statementIsRestricted = StatementIsNotRestricted(restriction, statement.TopLevelDimension);

                var details = Mapper.Map<List<Models.StatementDetail>>(entityStatement.Details);

                // Example: with restricted dimensions Region and Product, a statement whose
                // top-level dimension is Entity is dropped unless its Type is exactly "Trial
                // Balance"; its details are mapped either way.
                if (statementIsRestricted || statement.Type == "Trial Balance")
                {
                    result.Add(Models.StatementWithDetails.FromStatement(statement, details));
                }
            }

            return result;
        }

        private static bool StatementIsNotRestricted(RestrictionXml? userRestrictions, string? topLevelDimension)
        {
            // A null restriction, or one with no dimensions, permits every statement.
            if (userRestrictions == null || userRestrictions.Dimensions.Count == 0)
            {
                return true;
            }

            // Names match exactly and case-sensitively, since List.Contains uses default string
            // equality.
            var dims = userRestrictions.Dimensions.Select(dimension => dimension.Name).ToList();
            return dims.Contains(topLevelDimension);
        }
    }
}
