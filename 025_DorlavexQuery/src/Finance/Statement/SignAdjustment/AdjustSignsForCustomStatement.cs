/*
 * Flips the sign of statement rows: every Group detail for a cash-flow statement, and otherwise
 * each detail marked as sign-flipped.
 */
using System.Linq;
using Dorlavex.Query.Finance.Statement.Transformation;
using ResultTables = Dorlavex.Query.Finance.Statement.ResultTables;
using Key = Dorlavex.Query.Finance.Statement.ResultTables.Key;
using Shared.CQS;
using Dorlavex.FS.Models;

namespace Dorlavex.Query.Finance.Statement.SignAdjustment
{
    internal class AdjustSignsForCustomStatement : ICommandHandler<AdjustSignsForCustomStatementCommand>
    {
        public void Handle(AdjustSignsForCustomStatementCommand command)
        {
            // Detail names become top-level codes matched precisely, so only rows with exactly
            // that code change. The sequence is lazy and is built when ApplyTransformation reads
            // it.
            var keysToUpdate = (command.Statement.Type == "Cash Flow"
                ? command.Statement.Details.Where(d => d.Type == "Group")
                : command.Statement.Details.Where(d => d.IsSignFlipped))
                .Select(row => row.Name)
                .Select(key => new Key
                {
                    TopLevelCode = key,
                    MatchStyle = Key.MatchPrecision.Precise
                });

            command.ResultTables.ApplyTransformation(keysToUpdate, new SignFlipTransformer());
        }
    }
}
