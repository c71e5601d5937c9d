using Vogen;

namespace Dorlavex.Master.PostSyncActions.PostSyncActionHistories;

/// <summary>
/// ID of the user who made a post-sync action change.
/// </summary>
[ValueObject(typeof(int), conversions: Conversions.NewtonsoftJson)]
public partial struct AuthorisationUserId
{
}
