using Vogen;

namespace Dorlavex.Master.PostSyncActions.PostSyncActionHistories;

/// <summary>
/// Name of the user a post-sync action change is attributed to.
/// </summary>
[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
public partial struct AuthorisationUsername
{
}
