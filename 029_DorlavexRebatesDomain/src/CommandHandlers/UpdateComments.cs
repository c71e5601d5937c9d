/*
 * Updates comment bodies as a bulk process run by the unit of work, checking each update on its
 * own. For each item, HandleSingle loads the stored comment by id and fails if it is missing or
 * was added by another user. Otherwise it sets the body, saves, and reads the comment back. The
 * bulk call collects outputs and error lists into UpdateCommentsResult.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;

using Dorlavex.Rebates.Domain.Services;
using Dorlavex.Rebates.CoreServices;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

internal class UpdateComments : IUpdateComments
{
    private readonly ICommentRepository _commentRepository;
    private readonly IUnitOfWork _unitOfWork;
    private readonly IUser _user;

    public UpdateComments(ICommentRepository commentRepository, IUnitOfWork unitOfWork, IUser user)
    {
        _commentRepository = commentRepository;
        _unitOfWork = unitOfWork;
        _user = user;
    }

    public async Task<UpdateCommentsResult> HandleAsync(UpdateCommentsCommand command) =>
        await _unitOfWork.InvokeBulkProcess(command.Updates.ToList(),
            HandleSingle,
            (_, outputs, errors) =>
                new UpdateCommentsResult(outputs.ToList(), errors.ToList()));

    private async Task<Result<Comment, IList<Error>>> HandleSingle(Comment update)
    {
        var comment = await _commentRepository.GetByIdAsync(update.Id);

        // Lists of errors convert to a failed Result and a Comment to a successful one, so both
        // returns rely on implicit conversion.
        if (comment == null)
            return new List<Error> { Entities.Errors.Comment.DoesNotExist(update.Id) };

        if (_user.Username != comment.AddedBy)
            return new List<Error>
            {
                Entities.Errors.General.NotAuthorised(update.Id)
            };

        // A null body keeps the stored text, and no other field of the update is copied.
        comment.Body = update.Body ?? comment.Body;
        
        await _commentRepository.UpdateAsync(comment);

        return await _commentRepository.GetByIdAsync(comment.Id);
    }
}
