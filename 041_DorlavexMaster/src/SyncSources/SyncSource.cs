/*
 * Holds one sync source and the post-sync actions attached to it. Adding or updating an action
 * first checks it against the existing actions, and returns either this source or the collected
 * validation messages. AddAction also refuses staging sources, while RemoveAction turns any thrown
 * exception into a message result.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.PostSyncActions;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.SyncSources
{
    public class SyncSource
    {
        public SyncSource(SyncSourceId id, SyncSourceName name, SyncSourceType type, PostSyncActionCollection actions)
        {
            ID = id;
            Name = name;
            Type = type;
            Actions = actions;
        }

        public SyncSourceId ID { get; set; }
        public SyncSourceName Name { get; set; }
        public SyncSourceType Type { get; set; }
        public PostSyncActionCollection Actions { get; set; }

        public Result<SyncSource, MessageCollection> AddAction(PostSyncAction action)
        {
            // The staging check runs before validation, so a staging source returns only this
            // message even if the action would also fail the uniqueness checks.
            if (Type == SyncSourceType.Staging)
            {
                return new MessageCollection(new Message(
                    nameof(Type),
                    "Cannot add a post-sync action to a staging source."));
            }

            var validationMsgs = GetCollectionValidationMessages(action);
            if (validationMsgs.Any())
            {
                return new MessageCollection(validationMsgs);
            }

            Actions.Add(action);
            return this;
        }

        /// <summary>
        /// Unlike AddAction, this has no staging-type check.
        /// </summary>
        public Result<SyncSource, MessageCollection> UpdateAction(PostSyncAction action)
        {
            var validationMsgs = GetCollectionValidationMessages(action);
            if (validationMsgs.Any())
            {
                return new MessageCollection(validationMsgs);
            }

            Actions.AddOrUpdate(action);
            return this;
        }

        private List<Message> GetCollectionValidationMessages(PostSyncAction action)
        {
            var validationMsgs = new List<Message>();

            // A name match that has the same ID is the action itself being updated, so it is not a
            // duplicate. For example, renaming action 5 to "X" passes if only action 5 is named
            // "X", but fails if action 7 already is.
            var existingActionWithName = Actions[action.Name];
            if (existingActionWithName != null && existingActionWithName.ID != action.ID)
            {
                validationMsgs.Add(new Message(nameof(action.Name), Dorlavex.Constants.Messages.NOT_UNIQUE));
            }

            // Both checks run in turn, so one action can get the name message and the template
            // messages together.
            if (action.StagingItemTemplate.HasValue)
            {
                if (!Actions.TemplateCanBeAdded(action.ID, action.StagingItemTemplate.Value))
                {
                    validationMsgs.AddRange(s_templateNotUniqueMessageCollection);
                }
            }

            return validationMsgs;
        }

        public Result<SyncSource, MessageCollection> RemoveAction(PostSyncAction action)
        {
            // An exception from Remove does not propagate but becomes a failure carrying its
            // message.
            return Result.Try<SyncSource, MessageCollection>(() =>
            {
                Actions.Remove(action);
                return this;
            },
            ex => new MessageCollection(new Message(ex.Message)));
        }

        /// <summary>
        /// These two messages are shared by every failed template check and flag both template
        /// fields at once.
        /// </summary>
        private static readonly IEnumerable<Message> s_templateNotUniqueMessageCollection = new[]
        {
                new Message(nameof(PostSyncActions.StagingItemTemplates.StagingItemTemplate.TargetSourceName), Messages_PostSyncActions.PostSyncActionStagingItemTemplateIsNotUniqueOnTargetSource),
                new Message(nameof(PostSyncActions.StagingItemTemplates.StagingItemTemplate.TargetItemName), Dorlavex.Constants.Messages.NOT_UNIQUE)
            };
    }
}
