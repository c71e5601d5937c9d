/*
 * Fact source named QuantaB with every flag false and the enum's default SummarisationLevel; it
 * also exposes Moment as its moment column name.
 */
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    internal class QuantaB : FactSource
    {
        public override SummarisationLevel SummarisationLevel { get; }
        public override bool IsIndexedView { get; }
        public override bool HasRecordCount { get; }
        public override bool HasCountBig { get; }
        public override Identifier Name { get; } = "QuantaB";
        public Identifier MomentColumnName { get; } = "Moment";
    }
}
