/*
 * Creates a statement with the standard detail lines for its type. The command's statement is
 * mapped to an entity and given a new GlobalID. It takes the top-level dimension GUID of a live
 * statement with the same dimension in that database, or a new one, is filled with default details
 * and is staged for insertion.
 */
using System;
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.Identity;
using Dorlavex.FS.Extensions;
using Shared.CQS;

using System.Data.Entity;

namespace Dorlavex.FS.Handlers.CreateStatementWithDefaultDetails
{
    internal class CreateStatementWithDefaultDetailsHandler : ICommandHandler<CreateStatementCommand>
    {
        public CreateStatementWithDefaultDetailsHandler(DbSet<EFStatement> dbSetStatement, IMapper mapper)
        {
            DbSetStatement = dbSetStatement ?? throw new ArgumentNullException(nameof(dbSetStatement));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        private DbSet<EFStatement> DbSetStatement { get; }

        private IMapper Mapper { get; }

        public void Handle(CreateStatementCommand command)
        {
            var efStatement = Mapper.Map<EFStatement>(command.Statement);
            efStatement.GlobalID = Guid.NewGuid();
            efStatement.TopLevelDimensionGlobalID =
                DbSetStatement.GetTLDGlobalIdIfExists(DatabaseId.From(efStatement.DatabaseID), efStatement.TopLevelDimension) ?? Guid.NewGuid();
            // Runs before Add, so an unsupported type throws and leaves nothing staged.
            efStatement.Details = GetDefaultDetailsForStatementType(efStatement.Type);

            DbSetStatement.Add(efStatement);
        }

        /// <summary>
        /// Only the exact strings "Profit and Loss" and "Balance Sheet" have defaults; any other
        /// type string, including a different casing, throws InvalidOperationException.
        /// </summary>
        private System.Collections.Generic.ICollection<EFStatementDetail> GetDefaultDetailsForStatementType(
            string type) =>
            type switch
            {
                "Profit and Loss" => Defaults.StandardProfitAndLossStatementDetails.Generate(),
                "Balance Sheet" => Defaults.StandardBalanceSheetStatementDetails.Generate(),
                _ => throw new InvalidOperationException($"No default details configured for type ({type}).")
            };
    }
}
