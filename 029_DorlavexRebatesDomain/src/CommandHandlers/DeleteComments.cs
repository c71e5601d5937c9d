/*
 * Deletes comments by id in bulk, letting a user remove only comments they added. HandleAsync
 * passes the ids to the unit of work's bulk process, which calls HandleSingleAsync for each id.
 * The result keeps the success flag and the per-item errors and drops the deleted ids.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

internal class DeleteComments : IDeleteComments
{
    private readonly ICommentRepository _commentRepository;
    private readonly IUnitOfWork _unitOfWork;
    private readonly IUser _user;

    public DeleteComments(ICommentRepository commentRepository, IUnitOfWork unitOfWork, IUser user)
    {
        _commentRepository = commentRepository;
        _unitOfWork = unitOfWork;
        _user = user;
    }

    public async Task<DeleteCommentsResult> HandleAsync(DeleteCommentsCommand command)
    {
        return await _unitOfWork.InvokeBulkProcess(
            command.CommentIds.ToList(),
            HandleSingleAsync,
            (success, _, errors) => new DeleteCommentsResult(success, errors.ToList()));
    }

    private async Task<Result<int, IList<Error>>> HandleSingleAsync(int id)
    {
        var comment = await _commentRepository.GetByIdAsync(id);
        if (comment is null)
        {
            return new List<Error> { Errors.Comment.DoesNotExist(id) };
        }

        // C# string inequality is ordinal and case-sensitive, so a username that differs only in
        // letter case is refused.
        if (_user.Username != comment.AddedBy)
        {
            return new List<Error> { Errors.General.NotAuthorised(id) };
        }

        await _commentRepository.DeleteByIdAsync(comment.Id);
        return comment.Id;
    }
}
