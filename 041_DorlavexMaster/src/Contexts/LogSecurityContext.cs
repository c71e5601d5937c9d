/*
 * Adds administrator reads and deletion on top of the inherited security log writer, so one
 * context both records and manages security entries. Delete, GetAll and GetByID each call
 * AuthoriseUser first. It throws NotAuthenticatedException when the requestor lacks
 * "Administration_Logs"; the inherited Create makes no such check. GetAll orders rows newest
 * Moment first and pages them through EntityQueryFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Master.Contexts;

public class LogSecurityContext : LogSecurityWriterContext, ILogSecurityContext
{
    public LogSecurityContext(IMasterEntities masterEntities, IAuthorisationRequestor authorisationUser)
        : base(masterEntities)
    {
        AuthorisationUser = authorisationUser;
    }

    private IAuthorisationRequestor AuthorisationUser { get; }

    public void Delete(int id)
    {
        AuthoriseUser();
        var entity = GetEntityByID(id);

        // The row is removed through the MasterEntities set exposed by the base writer and saved
        // immediately.
        MasterEntities.EFLogSecurities.Remove(entity);
        MasterEntities.SaveChanges();
    }

    public PageResponse<LogSecurity> GetAll(PageRequest pageRequest, string? search = null)
    {
        AuthoriseUser();
        IQueryable<EFLogSecurity> query = MasterEntities.EFLogSecurities.OrderByDescending(l => l.Moment);

        // Only a numeric search can match, and then only by ID. Any other text replaces the query
        // with an empty one, so no rows come back.
        if (!string.IsNullOrWhiteSpace(search))
        {
            if (int.TryParse(search.Trim().ToLower(), out var searchInt))
            {
                query = query.Where(e => e.ID == searchInt);
            }
            else
            {
                query = Enumerable.Empty<EFLogSecurity>().AsQueryable();
            }
        }

        var (filteredAndSorted, totalFiltered) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(query, pageRequest);
        return new PageResponse<LogSecurity>(CreateModelsFromEntities(filteredAndSorted), totalFiltered);
    }

    public LogSecurity GetByID(int id)
    {
        AuthoriseUser();
        var entity = GetEntityByID(id);
        return CreateModelFromEntity(entity);
    }

    private void AuthoriseUser()
    {
        if (!AuthorisationUser.IsAuthorised("Administration_Logs"))
        {
            throw new NotAuthenticatedException();
        }
    }
}
