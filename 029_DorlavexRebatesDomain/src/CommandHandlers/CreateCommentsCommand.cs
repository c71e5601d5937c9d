/*
 * Defines the input and output shapes for creating comments. The command holds the comments to
 * create, and the result record returns a list of comments alongside a list of error lists.
 */
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using static Dorlavex.Rebates.Domain.CommandHandlers.CreateCommentsResult;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    public class CreateCommentsCommand
    {
        public CreateCommentsCommand(IList<Comment> comments)
        {
            Comments = comments;
        }

        public IList<Comment> Comments { get; }
    }

    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
    public sealed record CreateCommentsResult(IList<Comment> Comments, IList<IList<Error>> Errors);
}
