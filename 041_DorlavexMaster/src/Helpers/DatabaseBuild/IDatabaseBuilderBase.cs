/*
 * Runs a database build through Execute and exposes a first stream max date that can be set.
 */
using System;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public interface IDatabaseBuilderBase
    {
        DateTime? FirstStreamMaxDate { get; set; }
        DatabaseBuildResult Execute();
    }
}
