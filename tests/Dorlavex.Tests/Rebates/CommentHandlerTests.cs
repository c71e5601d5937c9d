/*
 * Runs the comment create, update and delete handlers over an InMemoryRebates store and checks
 * both the per-item error lists, indexed by each item's position, and the comment rows left
 * behind. The container's user has the name InMemoryRebates.Username, which decides who counts as
 * a comment's author.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Dorlavex.Rebates.Domain.CommandHandlers;
using Dorlavex.Rebates.Domain.Entities;
using Xunit;

namespace Dorlavex.Tests.Rebates
{
    /// <summary>
    /// The comment handlers' checks: the rule must exist, the text has a limit, and only the author
    /// may change or delete a comment.
    /// </summary>
    public class CommentHandlerTests
    {
        private readonly InMemoryRebates _db = new();

        [Fact]
        public async Task Creating_comments_checks_the_rule_and_the_length()
        {
            var rule = _db.AddRule("Rule");

            // The first body is 1000 characters and is accepted, while the second is 1001, so the
            // limit is 1000; the second also names rule 999, which does not exist.
            var result = await Handler<ICreateComments>().HandleAsync(new CreateCommentsCommand(new List<Comment>
            {
                new() { RuleId = rule.Id, Body = new string('x', 1000) },
                new() { RuleId = 999, Body = new string('x', 1001) }
            }));

            // No comments come back even though the first item has no errors, shown as a null
            // entry at index 0, so one bad item keeps the whole batch from being created.
            Assert.Empty(result.Comments);
            Assert.Null(result.Errors[0]);
            // Both faults on the second comment are reported together, the missing rule before the
            // length.
            Assert.Equal(new List<ErrorCode> { ErrorCode.RULE_DOES_NOT_EXIST, ErrorCode.MAX_LENGTH }, result.Errors[1].Select(e => e.Code).ToList());

            var created = await Handler<ICreateComments>().HandleAsync(new CreateCommentsCommand(new List<Comment> { new() { RuleId = rule.Id, Body = "fine" } }));
            // AddedBy is not set in the command, so the handler is expected to fill it from the
            // container's user.
            Assert.Equal(InMemoryRebates.Username, Assert.Single(created.Comments).AddedBy);
        }

        [Fact]
        public async Task Only_the_author_may_update_or_delete_a_comment()
        {
            var rule = _db.AddRule("Rule");
            _db.Comments.Add(new Comment { Id = 1, RuleId = rule.Id, Body = "bob's", AddedBy = "bob" });
            _db.Comments.Add(new Comment { Id = 2, RuleId = rule.Id, Body = "mine", AddedBy = InMemoryRebates.Username });

            // Comment 1 belongs to bob, not the container's user, and id 404 does not exist.
            var update = await Handler<IUpdateComments>().HandleAsync(new UpdateCommentsCommand(new List<Comment>
            {
                new() { Id = 1, Body = "changed" },
                new() { Id = 404, Body = "changed" }
            }));
            Assert.Equal(ErrorCode.ACTION_NOT_AUTHORISED, Assert.Single(update.Errors[0]).Code);
            Assert.Equal(ErrorCode.COMMENT_DOES_NOT_EXIST, Assert.Single(update.Errors[1]).Code);

            var delete = await Handler<IDeleteComments>().HandleAsync(new DeleteCommentsCommand(new List<int> { 1 }));
            // Deleting bob's comment fails, and both comments stay in the store.
            Assert.False(delete.Success);
            Assert.Equal(2, _db.Comments.Count);

            var own = await Handler<IUpdateComments>().HandleAsync(new UpdateCommentsCommand(new List<Comment> { new() { Id = 2, Body = "edited" } }));
            Assert.Equal("edited", Assert.Single(own.Comments).Body);
            Assert.True((await Handler<IDeleteComments>().HandleAsync(new DeleteCommentsCommand(new List<int> { 2 }))).Success);
            Assert.Equal(1, Assert.Single(_db.Comments).Id);
        }

        private T Handler<T>() => _db.BuildContainer().Resolve<T>();
    }
}
