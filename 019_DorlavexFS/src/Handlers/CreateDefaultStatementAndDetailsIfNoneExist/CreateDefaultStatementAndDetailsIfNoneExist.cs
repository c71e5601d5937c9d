/*
 * Ensures a database has a default profit and loss, balance sheet and cash flow statement. For
 * each generated standard statement, the local function counts the default statements of the same
 * Type in that database. It adds the new statement, stamped with the database ID, only when that
 * count is zero, so a type that already has a default gets nothing new.
 */
using Dorlavex.FS.Defaults;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.ContextHelpers;
using Shared.CQS;
using System;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.FS.Handlers.CreateDefaultStatementAndDetailsIfNoneExist
{
    public record CreateDefaultStatementAndDetailsIfNoneExistCommand(
        int DatabaseID,
        Guid CategoryDimensionGlobalId,
        Guid ClassificationDimensionGlobalId);

    internal class CreateDefaultStatementAndDetailsIfNoneExistHandler :
        EntityTypeContext<Statement, EFStatement>,
        ICommandHandler<CreateDefaultStatementAndDetailsIfNoneExistCommand>
    {
        public CreateDefaultStatementAndDetailsIfNoneExistHandler(DbSet<EFStatement> dbSetStatement) : base(dbSetStatement)
        {
        }

        public void Handle(CreateDefaultStatementAndDetailsIfNoneExistCommand command)
        {
            // Profit and loss and balance sheet are built on the category dimension, cash flow on
            // the classification dimension; each one is generated even when it ends up not being
            // added.
            CheckDefaultAndSave(SystemStatements.GenerateStandardProfitAndLossStatement(command.CategoryDimensionGlobalId));
            CheckDefaultAndSave(SystemStatements.GenerateStandardBalanceSheetStatement(command.CategoryDimensionGlobalId));
            CheckDefaultAndSave(SystemStatements.GenerateStandardCashFlowStatement(command.ClassificationDimensionGlobalId));

            void CheckDefaultAndSave(EFStatement defaultStatement)
            {
                // IsDeleted is not checked, so a default of this type that is marked deleted still
                // counts and prevents a new one.
                if (EntityDBSet
                    .Count(e => e.DatabaseID == command.DatabaseID &&
                                e.IsDefault &&
                                e.Type == defaultStatement.Type) == 0)
                {
                    defaultStatement.DatabaseID = command.DatabaseID;
                    EntityDBSet
                        .Add(defaultStatement);
                }
            }
        }
    }
}
