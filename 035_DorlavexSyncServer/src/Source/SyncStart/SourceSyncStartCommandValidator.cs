/*
 * Checks a sync start command and returns one message per problem, or an empty list when it is
 * valid. Only the client version is checked: a version longer than
 * EFSourceLog.MaxClientVersionLength yields a message naming the field and its value.
 */
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.Validation;
using System.Collections.Generic;

namespace Dorlavex.Sync.Server.Source.SyncStart
{
    public class SourceSyncStartCommandValidator: ICommandValidator<SourceSyncStartCommand>
    {
        public List<Message> ValidateAndReturnMessages(SourceSyncStartCommand sourceSyncStartCommand)
        {
            var messages = new List<Message>();
            var sourceStartRequest = sourceSyncStartCommand.SourceStartRequest;

            // A null ClientVersion makes the lifted comparison false, so a missing version passes.
            if (sourceStartRequest.ClientVersion?.Length > EFSourceLog.MaxClientVersionLength)
            {
                messages.Add(new Message(nameof(sourceStartRequest.ClientVersion), $"{nameof(sourceStartRequest.ClientVersion)} ({sourceStartRequest.ClientVersion}) exceeds {EFSourceLog.MaxClientVersionLength} characters."));
            }

            return messages;
        }
    }
}
