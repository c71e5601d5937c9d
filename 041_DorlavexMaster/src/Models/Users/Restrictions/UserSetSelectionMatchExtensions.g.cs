namespace Dorlavex.Master.Models.Users.Restrictions;

#nullable enable

public static class UserSetSelectionMatchExtensions
{
    public static async System.Threading.Tasks.Task<TMatchOutput> MatchAsync<TMatchOutput>(
        this System.Threading.Tasks.Task<UserSetSelection> unionTask,
        System.Func<UserSetSelection.All, TMatchOutput> all)
    {
        return (await unionTask.ConfigureAwait(false)).Match(
            all: all);
    }

    public static async System.Threading.Tasks.ValueTask<TMatchOutput> MatchAsync<TMatchOutput>(
        this System.Threading.Tasks.ValueTask<UserSetSelection> unionTask,
        System.Func<UserSetSelection.All, TMatchOutput> all)
    {
        return (await unionTask.ConfigureAwait(false)).Match(
            all: all);
    }
}

#nullable restore
