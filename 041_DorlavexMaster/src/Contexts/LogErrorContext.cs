/*
 * Serves stored error log entries to administrators. GetAll and GetByID first require the
 * "Administration_Logs" permission and throw NotAuthorisedException without it. They then read the
 * master entities and turn rows into LogError models through the base context's helpers. GetAll
 * builds one query, newest Moment first, narrows it by optional search and username filters, and
 * passes it to EntityQueryFactory for paging and a total count. UniqueUsernames lists each
 * distinct username in the error log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts;

public class LogErrorContext(IMasterEntities masterEntities, IAuthorisationRequestor authorisationRequestor)
    : EntityContext<LogError, EFLogError>(masterEntities), ILogErrorContext
{
    private IMasterEntities MasterEntities { get; } = masterEntities;
    private IAuthorisationRequestor AuthorisationRequestor { get; } = authorisationRequestor;

    private void AuthoriseUser()
    {
        if (!AuthorisationRequestor.IsAuthorised("Administration_Logs"))
        {
            throw new NotAuthorisedException();
        }
    }

    public PageResponse<LogError> GetAll(PageRequest pageRequest, string? search = null, string? username = null)
    {
        AuthoriseUser();

        IQueryable<EFLogError> query = MasterEntities.EFLogErrors.OrderByDescending(l => l.Moment);

        if (!string.IsNullOrWhiteSpace(search))
        {
            // The search is trimmed and lowercased once so it compares against Detail.ToLower().
            // For example, " 42 " becomes "42" and matches the row with ID 42 as well as any
            // detail containing "42".
            search = search.Trim().ToLower();
            if (int.TryParse(search, out var searchInt))
            {
                query = query.Where(e => e.ID == searchInt || e.Detail.ToLower().Contains(search));
            }
            else
            {
                query = query.Where(e => e.Detail.ToLower().Contains(search));
            }
        }

        if (!string.IsNullOrWhiteSpace(username))
        {
            // Both sides are trimmed and lowercased, so " Alice " matches a stored "alice ".
            username = username.Trim().ToLower();
            query = query.Where(e => e.Username.Trim().ToLower().Equals(username));
        }

        var (filteredAndSorted, totalFiltered) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(query, pageRequest);
        return new PageResponse<LogError>(CreateModelsFromEntities(filteredAndSorted), totalFiltered);
    }

    public LogError GetByID(int id)
    {
        AuthoriseUser();
        var entity = GetEntityByID(id);
        return CreateModelFromEntity(entity);
    }

    public IEnumerable<string> UniqueUsernames()
    {
        return MasterEntities.EFLogErrors
            .Select(l => l.Username)
            .Distinct();
    }
}
