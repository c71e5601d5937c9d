/*
 * Gives administrators paged search and single reads over subscription log entries. The permission
 * check is delegated to ILogSubscriptionAuthoriser.AuthoriseCanAdministerLogs, which is called
 * before any query is built. Search starts from all rows, newest Moment first, and applies a
 * filter chosen by searchColumnn plus an optional username filter. EntityQueryFactory then pages
 * and counts the result. UniqueUsernames returns each distinct username in the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Master.Contexts;

public class LogSubscriptionContext : EntityContext<LogSubscription, EFLogSubscription>, ILogSubscriptionContext
{
    public LogSubscriptionContext(IMasterEntities masterEntities, ILogSubscriptionAuthoriser authoriser)
        : base(masterEntities)
    {
        MasterEntities = masterEntities;
        Authoriser = authoriser;
    }

    private IMasterEntities MasterEntities { get; }
    private ILogSubscriptionAuthoriser Authoriser { get; }

    public PageResponse<LogSubscription> Search(PageRequest pageRequest, string searchColumnn = null, string? search = null, string? username = null)
    {
        Authoriser.AuthoriseCanAdministerLogs();

        IQueryable<EFLogSubscription> query = MasterEntities.EFLogSubscriptions.OrderByDescending(l => l.Moment);

        if (!string.IsNullOrWhiteSpace(search))
        {
            // searchColumnn picks the filter. "SubscribeID" and "ID" need a whole number, matched
            // exactly, and give no rows otherwise. "Favourite" matches a case-insensitive
            // substring. Any other value, null included, falls through to the ID search.
            switch (searchColumnn)
            {
                case "SubscribeID":
                    // int.TryParse accepts surrounding spaces, so " 7 " finds SubscribeID 7
                    // without trimming.
                    if (int.TryParse(search, out int searchSubscribeID))
                        query = query.Where(e => e.SubscribeID == searchSubscribeID);
                    else
                        query = Enumerable.Empty<EFLogSubscription>().AsQueryable();
                    break;
                case "Favourite":
                    query = query.Where(e => e.Favourite.ToLower().Contains(search.Trim().ToLower()));
                    break;
                case "ID":
                default:
                    if (int.TryParse(search, out int searchID))
                        query = query.Where(e => e.ID == searchID);
                    else
                        query = Enumerable.Empty<EFLogSubscription>().AsQueryable();
                    break;
            }
        }

        if (!string.IsNullOrWhiteSpace(username))
        {
            // Both sides are trimmed and lowercased, so " Alice " matches a stored "alice ".
            username = username.Trim().ToLower();
            query = query.Where(e => e.Username.Trim().ToLower().Equals(username));
        }

        var (filteredAndSorted, totalFiltered) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(query, pageRequest);
        return new PageResponse<LogSubscription>(CreateModelsFromEntities(filteredAndSorted), totalFiltered);
    }

    public LogSubscription GetByID(int id)
    {
        Authoriser.AuthoriseCanAdministerLogs();
        var entity = GetEntityByID(id);
        return CreateModelFromEntity(entity);
    }

    public IEnumerable<string> UniqueUsernames()
    {
        return MasterEntities.EFLogSubscriptions
            .Select(l => l.Username)
            .Distinct();
    }
}
