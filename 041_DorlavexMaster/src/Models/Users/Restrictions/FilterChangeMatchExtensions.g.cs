namespace Dorlavex.Master.Models.Users.Restrictions;

#nullable enable

public static class FilterChangeMatchExtensions
{
    public static async System.Threading.Tasks.Task<TMatchOutput> MatchAsync<TMatchOutput>(
        this System.Threading.Tasks.Task<FilterChange> unionTask,
        System.Func<FilterChange.Set, TMatchOutput> @set,
        System.Func<FilterChange.Clear, TMatchOutput> clear)
    {
        return (await unionTask.ConfigureAwait(false)).Match(
            set: set,
            clear: clear);
    }

    public static async System.Threading.Tasks.ValueTask<TMatchOutput> MatchAsync<TMatchOutput>(
        this System.Threading.Tasks.ValueTask<FilterChange> unionTask,
        System.Func<FilterChange.Set, TMatchOutput> @set,
        System.Func<FilterChange.Clear, TMatchOutput> clear)
    {
        return (await unionTask.ConfigureAwait(false)).Match(
            set: set,
            clear: clear);
    }
}

#nullable restore
