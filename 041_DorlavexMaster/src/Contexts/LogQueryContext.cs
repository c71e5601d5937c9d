/*
 * Records executed-query log entries and lets administrators page through and open them. Create
 * validates the model, maps it into a new EFLogQuery, saves it and copies the generated ID back
 * onto the caller's model; it makes no permission check. GetAll and GetByID require
 * "Administration_Logs" and throw NotAuthorisedException otherwise. GetAll starts from all rows,
 * newest Moment first, and applies optional ID and username filters before EntityQueryFactory
 * pages and counts them.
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

public class LogQueryContext : EntityContext<LogQuery, EFLogQuery>, ILogQueryContext
{
    private IMasterEntities MasterEntities { get; }
    private IAuthorisationRequestor AuthorisationUser { get; }

    public LogQueryContext(IMasterEntities masterEntities, IAuthorisationRequestor authorisationRequestor)
        : base(masterEntities)
    {
        MasterEntities = masterEntities;
        AuthorisationUser = authorisationRequestor;
    }

    private void AuthoriseUser()
    {
        if (!AuthorisationUser.IsAuthorised("Administration_Logs"))
        {
            throw new NotAuthorisedException();
        }
    }

    public void Create(LogQuery model)
    {
        Validate(model);

        var entity = new EFLogQuery();
        MapModelToEntity(model, entity);

        MasterEntities.EFLogQueries.Add(entity);
        MasterEntities.SaveChanges();

        // The ID is only known after SaveChanges, so this step must follow it for the caller to
        // see the stored row's key.
        model.ID = entity.ID;
    }

    public PageResponse<LogQuery> GetAll(PageRequest pageRequest, string? search = null, string? username = null)
    {
        AuthoriseUser();

        IQueryable<EFLogQuery> query = MasterEntities.EFLogQueries.OrderByDescending(l => l.Moment);

        if (!string.IsNullOrWhiteSpace(search))
        {
            // Search here can only match an ID. Text such as "abc" cannot parse, so the query is
            // replaced by an empty one and the page returns no rows.
            if (int.TryParse(search.Trim().ToLower(), out var searchInt))
            {
                query = query.Where(e => e.ID == searchInt);
            }
            else
            {
                query = Enumerable.Empty<EFLogQuery>().AsQueryable();
            }
        }

        if (!string.IsNullOrWhiteSpace(username))
        {
            username = username.Trim().ToLower();
            // Trimming and lowercasing both sides makes the username match ignore case and
            // surrounding spaces.
            query = query.Where(e => e.Username.Trim().ToLower().Equals(username));
        }

        var (filteredAndSorted, totalFiltered) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(query, pageRequest);
        return new PageResponse<LogQuery>(CreateModelsFromEntities(filteredAndSorted), totalFiltered);
    }

    public LogQuery GetByID(int id)
    {
        AuthoriseUser();
        var entity = GetEntityByID(id);
        return CreateModelFromEntity(entity);
    }

    public IEnumerable<string> UniqueUsernames()
    {
        return MasterEntities.EFLogQueries
            .Select(l => l.Username)
            .Distinct();
    }

    /// <summary>
    /// Throws NotValidException, with a report tagged "LogQuery" and the model's current ID, when
    /// base validation returns any message.
    /// </summary>
    private void Validate(LogQuery model)
    {
        var messages = ValidateModel(model);

        if (messages.Any())
        {
            throw new NotValidException(new Report("LogQuery", model.ID.ToString(), messages));
        }
    }
}
