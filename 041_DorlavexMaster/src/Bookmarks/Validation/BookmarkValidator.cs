/*
 * FluentValidation rules for a bookmark, rejecting one whose entity ID and type already appear,
 * ignoring case, among the bookmarks given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Dorlavex.Master.Models;
using Shared.Extensions.Validation;
using Shared.Validation;

namespace Dorlavex.Master.Bookmarks.Validation
{
    public class BookmarkValidator : AbstractValidator<Bookmark>
    {
        public BookmarkValidator(
            IEnumerable<Bookmark> existingUserBookmarks
            )
        {
            ExistingUserBookmarks = existingUserBookmarks;

            UniqueBookmarkRule();
        }

        private IEnumerable<Bookmark> ExistingUserBookmarks { get; }

        public virtual List<Message> ValidateAndReturnMessages(Bookmark model)
        {
            // The cast makes the call bind to the IValidator<Bookmark> member instead of this same
            // method, which would recurse.
            return ((IValidator<Bookmark>)this).ValidateAndReturnMessages(model);
        }

        private void UniqueBookmarkRule()
        {
            // The When guard skips the rule for a blank entity ID or type, which also keeps
            // DoesBookmarkExistCheck from lower-casing a null string.
            RuleFor(bm => bm)
                .Must(bm => !DoesBookmarkExistCheck(bm))
                .WithName($"{nameof(Bookmark.EntityId)}, {nameof(Bookmark.EntityType)}, {nameof(Bookmark.UserId)}")
                .WithMessage("NOT_UNIQUE")
                .When(bm => !string.IsNullOrWhiteSpace(bm.EntityId) && !string.IsNullOrWhiteSpace(bm.EntityType));
        }

        private bool DoesBookmarkExistCheck(Bookmark toCheck)
        {
            // UserId is not compared; a match needs equal EntityId and EntityType after
            // lower-casing both sides.
            var loweredEntityType = toCheck.EntityType.ToLowerInvariant();
            var loweredEntityId = toCheck.EntityId.ToLowerInvariant();

            return ExistingUserBookmarks.Any(ebm => ebm.EntityId.ToLowerInvariant() == loweredEntityId && ebm.EntityType.ToLowerInvariant() == loweredEntityType);
        }
    }
}
