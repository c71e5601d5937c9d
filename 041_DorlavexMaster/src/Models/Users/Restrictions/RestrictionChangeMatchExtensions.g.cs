namespace Dorlavex.Master.Models.Users.Restrictions;

#nullable enable

public static class RestrictionChangeMatchExtensions
{
    public static async System.Threading.Tasks.Task<TMatchOutput> MatchAsync<TMatchOutput>(
        this System.Threading.Tasks.Task<RestrictionChange> unionTask,
        System.Func<RestrictionChange.Update, TMatchOutput> update,
        System.Func<RestrictionChange.Delete, TMatchOutput> delete)
    {
        return (await unionTask.ConfigureAwait(false)).Match(
            update: update,
            delete: delete);
    }

    public static async System.Threading.Tasks.ValueTask<TMatchOutput> MatchAsync<TMatchOutput>(
        this System.Threading.Tasks.ValueTask<RestrictionChange> unionTask,
        System.Func<RestrictionChange.Update, TMatchOutput> update,
        System.Func<RestrictionChange.Delete, TMatchOutput> delete)
    {
        return (await unionTask.ConfigureAwait(false)).Match(
            update: update,
            delete: delete);
    }
}

#nullable restore
