/*
 * Stores, finds and pages metric records per account, mapping between the Metric model and the
 * Entities.Metric row through the base context's helpers. Create and Update both run Validate
 * first, and each write calls SaveChanges at once, so every call is its own save. CreateOrUpdate
 * chooses between them by whether ID is zero. Name lookups ignore case, and moment lookups span
 * from the given moment to that day's end.
 */
using Dorlavex.Cloud.Models;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Cloud.Contexts
{
    public class MetricContext : CloudEntityContext<Metric, Entities.Metric>
    {
        public MetricContext(CloudContext cloud) : base(cloud, cloud.Entities)
        {
        }

        public void Create(Metric model)
        {
            Validate(model);

            var entity = new Entities.Metric();
            MapModelToEntity(model, entity);

            Cloud.Entities.Metrics.Add(entity);

            Cloud.Entities.SaveChanges();

            // The ID is read from the entity after SaveChanges and copied back to the caller's
            // model, so a later CreateOrUpdate with that model goes to Update.
            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            var entity = GetEntityByID(id);

            Cloud.Entities.Metrics.Remove(entity);
            Cloud.Entities.SaveChanges();
        }

        public Metric FindByMoment(DateTime moment, int accountID, string metricName)
        {
            var entity = FindEntityByMomentForAccount(moment, accountID, metricName);
            // No match gives null rather than an exception.
            return entity != null
                ? CreateModelFromEntity(entity)
                : null;
        }

        public PageResponse<Metric> GetAll(PageRequest request)
        {
            var entities = Query(out var total, null, request).ToList();

            return new PageResponse<Metric>(CreateModelsFromEntities(entities), total);
        }

        public IEnumerable<Metric> GetAllForAccount(int accountID)
        {
            var request = new PageRequest();
            return GetAllForAccount(accountID, request).Results;
        }

        public PageResponse<Metric> GetAllForAccount(int accountID, PageRequest request, string search = null, string group = null, string product = null)
        {
            var queryable = Cloud.Entities.Metrics.Where(d => d.AccountID == accountID);
            if (!string.IsNullOrWhiteSpace(search))
            {
                // Each filter is a case-insensitive substring match; a null, empty or whitespace
                // value skips that filter.
                queryable = queryable.Where(m => m.Name.ToLower().Contains(search.ToLower()));
            }
            if (!string.IsNullOrWhiteSpace(group))
            {
                queryable = queryable.Where(m => m.Group.ToLower().Contains(group.ToLower()));
            }
            if (!string.IsNullOrWhiteSpace(product))
            {
                queryable = queryable.Where(m => m.Product.ToLower().Contains(product.ToLower()));
            }

            if (string.IsNullOrWhiteSpace(request.SortColumn))
            {
                // This writes the default sort into the caller's PageRequest object itself.
                request.SortColumn = "Moment";
            }

            var entities = Query(out var total, queryable, request);

            return new PageResponse<Metric>(CreateModelsFromEntities(entities), total);
        }

        public IEnumerable<string> GetAllGroupValues()
        {
            // Distinct runs in the query, but the empty-value filter runs in memory after ToList,
            // so null and empty groups are dropped only from the returned list.
            return Cloud.Entities.Metrics.Select(m => m.Group)
                                .Distinct()
                                .ToList()
                                .Where(g => !string.IsNullOrEmpty(g));
        }

        public IEnumerable<string> GetAllProductValues()
        {
            return Cloud.Entities.Metrics.Select(m => m.Product)
                                .Distinct()
                                .ToList()
                                .Where(p => !string.IsNullOrEmpty(p));
        }

        public Metric GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public void Update(Metric model)
        {
            Validate(model);

            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);

            Cloud.Entities.SaveChanges();
        }

        internal Entities.Metric FindEntityByMomentForAccount(DateTime moment, int accountID, string metricName)
        {
            var sqlEndOfDay = moment.EndOfDayForSqlServer();
            // Rows match when Moment lies between the given moment and EndOfDayForSqlServer of it;
            // SingleOrDefault throws when two rows for the name and account fall in that span.
            return Cloud.Entities.Metrics.SingleOrDefault(x => x.AccountID == accountID && x.Name == metricName && x.Moment >= moment && x.Moment <= sqlEndOfDay);
        }


        public void CreateOrUpdate(Metric model)
        {
            // A zero ID marks a model not yet stored: a fresh model goes to Create, and one
            // returned by Create carries its new ID and goes to Update.
            if (model.ID == 0)
            {
                Create(model);
            }
            else
            {
                Update(model);
            }
        }

        public int GetOrCreateIDByName(string name, int accountID)
        {
            var metric = FindEntityByNameInAccount(name, accountID);
            if (metric == null)
            {
                // The new row is saved with only AccountID and Name and skips Validate, so an
                // unknown account is not checked here.
                metric = new Entities.Metric() { AccountID = accountID, Name = name };
                Cloud.Entities.Metrics.Add(metric);

                Cloud.Entities.SaveChanges();
            }

            return metric.ID;
        }

        internal Entities.Metric FindEntityByNameInAccount(string name, int accountID)
        {
            // Comparing lowered names means "CPU" finds "cpu"; two names differing only by case in
            // one account make SingleOrDefault throw.
            return Cloud.Entities.Metrics.SingleOrDefault(d => d.Name.ToLower() == name.ToLower() && d.AccountID == accountID);
        }

        private void Validate(Metric model)
        {
            var messages = ValidateModel(model);
            // A missing account adds an INVALID_VALUE message on AccountID to the model's other
            // messages, so every problem is reported in one exception.
            if (Cloud.Accounts.FindEntityByID(model.AccountID) == null)
            {
                messages.Add(new Message(nameof(Metric.AccountID), "INVALID_VALUE"));
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report("Metric", model.ID.ToString(), messages));
            }
        }


    }
}
