/*
 * Collects retained earnings branch records and remembers the entity of the first record added
 * through AddDefault.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements.RetainedEarnings
{
    internal class RetainedEarningsBranchEntityRecords
    {
        public IList<RetainedEarningsBranchEntityRecord> Records { get; }
        public Maybe<RetainedEarningsEntity> DefaultEntity { get; private set; }

        public RetainedEarningsBranchEntityRecords(IList<RetainedEarningsBranchEntityRecord> records = null)
        {
            DefaultEntity = Maybe<RetainedEarningsEntity>.None;
            // A null argument starts an empty list.
            Records = records ?? new List<RetainedEarningsBranchEntityRecord>();
        }

        public void Add(RetainedEarningsBranchEntityRecord record)
        {
            Records.Add(record);
        }
        public void AddDefault(RetainedEarningsBranchEntityRecord record)
        {
            // Only the first default record sets DefaultEntity; later defaults are still stored
            // but leave it unchanged.
            if(DefaultEntity.HasNoValue)
            {
                DefaultEntity = record.RetainedEarningsEntity;
            }
            Records.Add(record);
        }

        public RetainedEarningsBranchEntityRecord First()
        {
            // Enumerable.First throws InvalidOperationException when no record has been added.
            return Records.First();
        }
    }
}
