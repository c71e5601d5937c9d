using System.Collections.Generic;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

/// <summary>
/// Holds the resulting brackets and error code strings; brackets are empty when errors exist.
/// </summary>
public record SetBracketsOnRuleResult(IEnumerable<Bracket> Brackets, IEnumerable<string> Errors);
