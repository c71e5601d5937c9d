/*
 * Holds the updated comments and the error lists collected by the bulk process.
 */
using System.Collections.Generic;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

public sealed record UpdateCommentsResult(
    IList<Comment> Comments,
    IList<IList<Error>> Errors);
