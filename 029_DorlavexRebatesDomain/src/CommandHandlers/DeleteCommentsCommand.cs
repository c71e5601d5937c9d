using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

public interface IDeleteComments: IAsyncCommandHandler<DeleteCommentsCommand, DeleteCommentsResult>
{
}

public class DeleteCommentsCommand(IList<int> commentIds)
{
    public IList<int> CommentIds { get; } = commentIds;
}

public sealed record DeleteCommentsResult(bool Success, IList<IList<Error>> Errors);

#if DELETE_COMMENTS_SINGLE_CALL
// Older version of DeleteComments, left out of the build: DeleteComments.cs holds the version
// that checks each comment exists and belongs to the current user, and the comment repository
// offers no DeleteMultiAsync for this one.
/// <summary>
/// Deletes all ids in a single repository call, with no unit of work and no per-id validation.
/// </summary>
public class DeleteComments : IDeleteComments
{
    private readonly ICommentRepository _commentRepository;

    public DeleteComments(ICommentRepository commentRepository)
    {
        _commentRepository = commentRepository;
    }

    public async Task<DeleteCommentsResult> HandleAsync(DeleteCommentsCommand command)
    {
        // The error list is always empty here, so Success from the repository is the only outcome
        // signal.
        return new(await _commentRepository.DeleteMultiAsync(command.CommentIds), []);
    }
}
#endif
