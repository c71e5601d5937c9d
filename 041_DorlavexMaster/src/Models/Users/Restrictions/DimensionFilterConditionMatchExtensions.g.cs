namespace Dorlavex.Master.Models.Users.Restrictions;

#nullable enable

public static class DimensionFilterConditionMatchExtensions
{
    public static async System.Threading.Tasks.Task<TMatchOutput> MatchAsync<TMatchOutput>(
        this System.Threading.Tasks.Task<DimensionFilterCondition> unionTask,
        System.Func<DimensionFilterCondition.Equal, TMatchOutput> equal,
        System.Func<DimensionFilterCondition.NotEqual, TMatchOutput> notEqual)
    {
        return (await unionTask.ConfigureAwait(false)).Match(
            equal: equal,
            notEqual: notEqual);
    }

    public static async System.Threading.Tasks.ValueTask<TMatchOutput> MatchAsync<TMatchOutput>(
        this System.Threading.Tasks.ValueTask<DimensionFilterCondition> unionTask,
        System.Func<DimensionFilterCondition.Equal, TMatchOutput> equal,
        System.Func<DimensionFilterCondition.NotEqual, TMatchOutput> notEqual)
    {
        return (await unionTask.ConfigureAwait(false)).Match(
            equal: equal,
            notEqual: notEqual);
    }
}

#nullable restore
