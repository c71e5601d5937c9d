using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Dorlavex.Sync.CrossRuntime.WebApi;
using static Dorlavex.Constants.Sync.Constants;

namespace Dorlavex.Sync.Server.Services
{
    public partial class InterimSourceRepository
    {
        /// <summary>
        /// A personal source ("User_" and its owner's user ID) shows as its owner's display name (or
        /// user name); any other source, or a personal source whose owner can't be seen, shows its
        /// name.
        /// </summary>
        private void SetDisplayNameForPersonalSource(SourceDto model)
        {
            model.DisplayName = model.Name;

            if (model.Name == null || !model.Name.StartsWith(USER_SOURCE_PREFIX))
            {
                return;
            }

            UserId.MaybeParse(model.Name.Substring(USER_SOURCE_PREFIX.Length))
                .Execute(userId => this.ObservableUserRepository
                    .GetDisplayNameOrUserName(userId)
                    .Tap(displayName => model.DisplayName = displayName));
        }
    }
}
