using Vogen;

namespace Dorlavex.Master.PostSyncActions.PostSyncActionHistories;

/// <summary>
/// ID of one saved change to a post-sync action; None marks a change not saved yet.
/// </summary>
[ValueObject(typeof(int), conversions: Conversions.NewtonsoftJson)]
[Instance("None", 0)]
public partial struct PostSyncActionHistoryId
{
    private static Validation Validate(int value) => value switch
    {
        <= 0 => Validation.Invalid("Post-sync action history ID must be greater than zero."),
        _ => Validation.Ok
    };
}
