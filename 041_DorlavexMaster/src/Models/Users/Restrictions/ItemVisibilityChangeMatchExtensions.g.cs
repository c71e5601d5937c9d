namespace Dorlavex.Master.Models.Users.Restrictions;

#nullable enable

public static class ItemVisibilityChangeMatchExtensions
{
    public static async System.Threading.Tasks.Task<TMatchOutput> MatchAsync<TMatchOutput>(
        this System.Threading.Tasks.Task<ItemVisibilityChange> unionTask,
        System.Func<ItemVisibilityChange.Dimension, TMatchOutput> dimension,
        System.Func<ItemVisibilityChange.Measure, TMatchOutput> measure,
        System.Func<ItemVisibilityChange.Stream, TMatchOutput> stream)
    {
        return (await unionTask.ConfigureAwait(false)).Match(
            dimension: dimension,
            measure: measure,
            stream: stream);
    }

    public static async System.Threading.Tasks.ValueTask<TMatchOutput> MatchAsync<TMatchOutput>(
        this System.Threading.Tasks.ValueTask<ItemVisibilityChange> unionTask,
        System.Func<ItemVisibilityChange.Dimension, TMatchOutput> dimension,
        System.Func<ItemVisibilityChange.Measure, TMatchOutput> measure,
        System.Func<ItemVisibilityChange.Stream, TMatchOutput> stream)
    {
        return (await unionTask.ConfigureAwait(false)).Match(
            dimension: dimension,
            measure: measure,
            stream: stream);
    }
}

#nullable restore
