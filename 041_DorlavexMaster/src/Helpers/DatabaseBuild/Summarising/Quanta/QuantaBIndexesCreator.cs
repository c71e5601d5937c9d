/*
 * Adds indexes to the QuantaB table only for Transaction summaries when HasQuantaB is set; in
 * every other case Create runs no SQL.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Constants.ETL;
using static Dorlavex.Database.Constants;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Quanta
{
    public class QuantaBIndexesCreator
    {
        public QuantaBIndexesCreator(SummaryType type, Action<string> sqlExecuter, List<Dimension> dimensionsAndGroups, bool hasQuantaB, DataCompressionType dataCompressionType)
        {
            Type = type;
            SQLExecuter = sqlExecuter;
            DimensionsAndGroups = dimensionsAndGroups;
            HasQuantaB = hasQuantaB;
            DataCompressionType = dataCompressionType;
        }

        public List<Dimension> DimensionsAndGroups { get; }
        public bool HasQuantaB { get; }
        public Action<string> SQLExecuter { get; }
        public SummaryType Type { get; }

        private DataCompressionType DataCompressionType { get; }

        public void Create()
        {
            if (Type == SummaryType.Transaction)
            {
                if (!HasQuantaB)
                {
                    return;
                }
                // One index per entry in DimensionsAndGroups on StreamsID, that entry's
                // Branch_{ID} column and Moment, then a single index on StreamsID and Moment, all
                // compressed with DataCompressionType.
                foreach (var dimension in DimensionsAndGroups)
                {
                    SQLExecuter($"create index [ai_QuantaB_{dimension.ID}] on [QuantaB] ([StreamsID], [Branch_{dimension.ID}], [Moment]) with (data_compression = {DataCompressionType.ToStringLower()})");
                }
                SQLExecuter($"create index [ai_QuantaB] on QuantaB ([StreamsID], [Moment]) with (data_compression = {DataCompressionType.ToStringLower()})");
            }
        }
    }
}
