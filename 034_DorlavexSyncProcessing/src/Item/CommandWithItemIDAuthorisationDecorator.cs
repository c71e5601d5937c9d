/*
 * Runs the wrapped command handler only after checking that the requesting user may act on the
 * item's source. Handle does the check first and throws NotAuthorisedException on refusal, so the
 * decorated handler is never reached. Access is granted by the sync administration permission, by
 * the user's ID being among the source's owners, or, for a user-upload source with no owners, by
 * the file-upload permission.
 */
using System.Data.Entity;
using System.Linq;
using Dorlavex.Sync.Entities;
using Dorlavex.SharedModels;
using Shared.Exceptions;

namespace Dorlavex.Sync.Processing.Item
{
    public class CommandWithItemIDAuthorisationDecorator<TCommand> : Shared.CQS.ICommandHandler<TCommand>
        where TCommand : ICommandWithItemID
    {
        public CommandWithItemIDAuthorisationDecorator(
            DbSet<EFItem> dbSet,
            IAuthorisationRequestor authorisationRequestor,
            Shared.CQS.ICommandHandler<TCommand> decorated)
        {
            Decorated = decorated;
            DbSet = dbSet;
            AuthorisationRequestor = authorisationRequestor;
        }

        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private DbSet<EFItem> DbSet { get; }
        private Shared.CQS.ICommandHandler<TCommand> Decorated { get; }

        public void Handle(TCommand command)
        {
            ThrowIfUserDoesNotHaveAccessToSource(command);

            Decorated.Handle(command);
        }

        private void ThrowIfUserDoesNotHaveAccessToSource(TCommand command)
        {
            if (UserHasSyncAdministration())
                return;

            // An unknown item ID or an item without a source gives null here; both later checks
            // then fail and the method throws.
            var source = DbSet.Find(command.ItemID)?.Source;

            // The null-conditional chain yields null for a missing source, so comparing with true
            // treats that as no ownership.
            if (source?.SourceOwners.Select(o => o.OwnerID).Contains(AuthorisationRequestor.ID) == true)
                return;

            // An ownerless upload source is open to any user who may upload files.
            if (source != null && source.IsUserUploadSource && source.SourceOwners.Any() == false &&
                AuthorisationRequestor.IsAuthorised("FileUpload_AllowFileUpload"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        private bool UserHasSyncAdministration()
        {
            return AuthorisationRequestor.IsAuthorised("Administration_Sync");
        }
    }
}
