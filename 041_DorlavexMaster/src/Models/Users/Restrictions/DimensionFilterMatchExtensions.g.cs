namespace Dorlavex.Master.Models.Users.Restrictions;

#nullable enable

public static class DimensionFilterMatchExtensions
{
    public static async System.Threading.Tasks.Task<TMatchOutput> MatchAsync<TMatchOutput>(
        this System.Threading.Tasks.Task<DimensionFilter> unionTask,
        System.Func<DimensionFilter.And, TMatchOutput> @and,
        System.Func<DimensionFilter.Or, TMatchOutput> @or)
    {
        return (await unionTask.ConfigureAwait(false)).Match(
            and: and,
            or: or);
    }

    public static async System.Threading.Tasks.ValueTask<TMatchOutput> MatchAsync<TMatchOutput>(
        this System.Threading.Tasks.ValueTask<DimensionFilter> unionTask,
        System.Func<DimensionFilter.And, TMatchOutput> @and,
        System.Func<DimensionFilter.Or, TMatchOutput> @or)
    {
        return (await unionTask.ConfigureAwait(false)).Match(
            and: and,
            or: or);
    }
}

#nullable restore
