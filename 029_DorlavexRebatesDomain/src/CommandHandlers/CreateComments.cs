/*
 * Validates and stores a batch of comments. HandleAsync passes the list to the unit of work's bulk
 * process, which calls HandleSingle on each comment and builds a CreateCommentsResult from the
 * collected outputs and per-item error lists. HandleSingle checks that the referenced rule exists
 * and that the body length is within the limit. Only comments that pass both checks are stamped
 * and inserted.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using System.Collections.Immutable;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

public interface ICreateComments : IAsyncCommandHandler<CreateCommentsCommand, CreateCommentsResult>
{
}

internal class CreateComments : ICreateComments
{
    private readonly ICommentRepository _commentRepository;
    private readonly IRuleRepository _ruleRepository;
    private readonly IUnitOfWork _unitOfWork;
    private readonly IUser _user;

    public CreateComments(
        ICommentRepository commentRepository,
        IRuleRepository ruleRepository,
        IUnitOfWork unitOfWork,
        IUser user)
    {
        _commentRepository = commentRepository;
        _ruleRepository = ruleRepository;
        _unitOfWork = unitOfWork;
        _user = user;
    }

    public async Task<CreateCommentsResult> HandleAsync(CreateCommentsCommand command)=>
        await _unitOfWork.InvokeBulkProcess(
            command.Comments.ToList(),
            HandleSingle,
            (_, outputs, errors) => new CreateCommentsResult(outputs.ToList(), errors.ToList()));

    private async Task<Result<Comment, IList<Error>>> HandleSingle(Comment comment)
    {
        var rule = await _ruleRepository.GetByIdAsync(comment.RuleId);
        // Both checks run before any return, so a comment with a missing rule and an over-long
        // body reports two errors at once.
        var errors = ImmutableList.CreateBuilder<Error>();
        if(rule == null)
        {
            errors.Add(Errors.Rule.DoesNotExist(comment.RuleId));
        }
        // A body of exactly 1000 characters passes; 1001 characters fails.
        if(comment.Body.Length > 1000)
        {
            errors.Add(Errors.Comment.TextTooLong());
        }
        if(errors.Any())
        {
            return Result.Failure<Comment, IList<Error>>(errors.ToImmutable());
        }
        // The author and UTC time are set only after validation, so a rejected comment is never
        // stamped.
        comment.AddedBy = _user.Username;
        comment.DateAdded = DateTime.UtcNow;
        return await _commentRepository.InsertAsync(comment);
    }
}
