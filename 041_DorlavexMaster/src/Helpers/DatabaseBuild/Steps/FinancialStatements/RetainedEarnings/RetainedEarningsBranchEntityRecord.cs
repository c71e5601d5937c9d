/*
 * Immutable record pairing an optional branch id and a nullable entity id with a retained-earnings
 * entity.
 */
#nullable enable
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements.RetainedEarnings;

/// <summary>
/// A missing branch is Maybe.None while a missing entity is null; IsMappedToDefault is false unless
/// given.
/// </summary>
internal record RetainedEarningsBranchEntityRecord(
    Maybe<int> BranchId,
    int? EntityId,
    RetainedEarningsEntity RetainedEarningsEntity,
    bool IsMappedToDefault = false);
