/*
 * Manages account dashboards, where PerAccountID identifies a dashboard within its account.
 * Validate requires an existing account and a PerAccountID not used by another dashboard of the
 * same account. Create and Update both run it before saving. GetOrCreate and CreateOrUpdate look a
 * dashboard up by the account and PerAccountID pair to decide whether to insert, return or update.
 */
using Dorlavex.Cloud.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Cloud.Contexts
{
    public class DashboardContext : CloudEntityContext<Dashboard, Entities.Dashboard>
    {

        public DashboardContext(CloudContext cloud)
            : base(cloud, cloud.Entities)
        {
        }

        public void Create(Dashboard model)
        {
            Validate(model);

            Entities.Dashboard entity = new Entities.Dashboard();
            MapModelToEntity(model, entity);
            Cloud.Entities.Dashboards.Add(entity);
            Cloud.Entities.SaveChanges();
            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            Entities.Dashboard entity = GetEntityByID(id);
            var model = CreateModelFromEntity(entity);

            Cloud.Entities.Dashboards.Remove(entity);
            Cloud.Entities.SaveChanges();
        }

        public IEnumerable<Dashboard> GetAll()
        {
            var request = new PageRequest();
            return GetAll(request).Results;
        }

        public PageResponse<Dashboard> GetAll(PageRequest request)
        {
            var entities = Query(out int total, request: request).ToList();
            return new PageResponse<Dashboard>(CreateModelsFromEntities(entities), total);
        }
        
        public IEnumerable<Dashboard> GetAllForAccount(int accountID)
        {
            // Reads the account's Dashboards collection directly, so this result is not paged.
            var account = Cloud.Accounts.GetEntityByID(accountID);
            return CreateModelsFromEntities(account.Dashboards);
        }

        public PageResponse<Dashboard> GetAllForAccount(int accountID, PageRequest request, string search = null)
        {
            IQueryable<Entities.Dashboard> dashboards = Cloud.Entities.Dashboards.Where(c => c.AccountID == accountID);
            if (!string.IsNullOrWhiteSpace(search))
            {
                // Case-insensitive substring search on Name. A blank search keeps all of the
                // account's dashboards.
                dashboards = dashboards.Where(c => c.Name.ToLower().Contains(search.ToLower()) || c.Name.ToLower().Contains(search.ToLower()));
            }

            var entities = Query(out int total, dashboards, request);
            return new PageResponse<Dashboard>(CreateModelsFromEntities(entities), total);
        }

        public Dashboard GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public Dashboard GetOrCreate(Dashboard dashboard)
        {
            // An existing dashboard is returned as stored, without applying the values passed in.
            // Only a missing one is created from the given model, which then carries the new ID.
            var entity = FindEntityByPerAccountIDInAccount(dashboard.PerAccountID, dashboard.AccountID);
            if (entity == null)
            {
                Create(dashboard);
                return dashboard;
            }
            return CreateModelFromEntity(entity);
        }

        public void Update(Dashboard model)
        {
            Validate(model);

            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            Cloud.Entities.SaveChanges();
        }

        public void CreateOrUpdate(Dashboard dashboard)
        {
            var entity = FindEntityByPerAccountIDInAccount(dashboard.PerAccountID, dashboard.AccountID);
            if (entity == null)
            {
                Create(dashboard);
            }
            else
            {
                // The found row's ID is copied into the model so Update loads that row and
                // Validate's uniqueness check treats it as the same dashboard. Without this, a
                // model with ID 0 would fail as NOT_UNIQUE against its own row.
                dashboard.ID = entity.ID;
                Update(dashboard);
            }
        }

        private Entities.Dashboard FindEntityByPerAccountIDInAccount(int perAccountID, int accountID)
        {
            // SingleOrDefault returns null when no dashboard matches and throws if the pair occurs
            // more than once. Validate rejects such a duplicate for saves made through this class.
            return Cloud.Entities.Dashboards.SingleOrDefault(d => d.PerAccountID == perAccountID && d.AccountID == accountID);
        }

        private void Validate(Dashboard model)
        {
            // Messages from ValidateModel and the checks below are gathered first, so one
            // NotValidException reports every problem at once.
            var messages = ValidateModel(model);
            var account = Cloud.Accounts.FindEntityByID(model.AccountID);
            if (account == null)
                messages.Add(new Message(nameof(Dashboard.AccountID), MessageCode.INVALID_VALUE));
            // The uniqueness check ignores the dashboard's own row, so on update the existing row
            // does not match itself.
            var existentDashboard = FindEntityByPerAccountIDInAccount(model.PerAccountID, model.AccountID);
            if (existentDashboard != null && existentDashboard.ID != model.ID)
                messages.Add(new Message(nameof(Dashboard.PerAccountID), MessageCode.NOT_UNIQUE));

            if (messages.Any())
                throw new NotValidException(new Report(nameof(Dashboard), model.ID.ToString(), messages));
        }
    }
}
