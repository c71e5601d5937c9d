/*
 * Replaces a source's owners with the IDs in the command. The source is loaded by ID, and a
 * missing source raises a not-found error. Owners are rewritten only when the requested IDs differ
 * from the stored ones. The changes are made on the loaded entity only; this handler makes no save
 * call.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Entities;
using Shared.CQS;
using Shared.ContextHelpers;
using Shared.Extensions;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.Contexts.SyncSource.SetOwners
{
    internal class SetOwnersHandler : ICommandHandler<SetOwnersCommand>
    {
        public SetOwnersHandler(DbSet<EFSource> dbSetSources)
        {
            DBSetSources = dbSetSources ?? throw new ArgumentNullException(nameof(dbSetSources));
        }

        private DbSet<EFSource> DBSetSources { get; }

        public void Handle(SetOwnersCommand command)
        {
            var sourceOnDatabase = DBSetSources.FindOrThrowNotFound<EFSource, Sync.CrossRuntime.WebApi.SourceDto>(command.SourceID);

            // When the requested IDs already match the stored owner IDs, the owner collection is
            // left as it is.
            if (!command.OwnerIDs.SetEquals(sourceOnDatabase.SourceOwners.Select(owner => owner.OwnerID)))
            {
                // The list is cleared and then rebuilt, rather than updated item by item, so the
                // stored owners end up matching the request exactly.
                sourceOnDatabase.SourceOwners.Clear();

                foreach (var ownerId in command.OwnerIDs)
                {
                    sourceOnDatabase.SourceOwners.Add(new SourceOwner
                    {
                        OwnerID = ownerId,
                        SourceID = sourceOnDatabase.ID
                    });
                }
            }
        }
    }
}
