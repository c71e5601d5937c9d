/*
 * Plain fact source named Quanta, with no record count, no COUNT_BIG and no indexed view; its
 * SummarisationLevel is left at the enum's default value.
 */
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    internal class Quanta : FactSource
    {
        public override SummarisationLevel SummarisationLevel { get; }
        public override bool IsIndexedView { get; }
        public override bool HasRecordCount { get; }
        public override bool HasCountBig { get; }
        public override Identifier Name { get; } = "Quanta";
    }
}
