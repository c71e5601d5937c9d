/*
 * Stores and reads accounts, converting between the Account model and its entity. Create and the
 * private Update set a zero OrganisationID to null, link multi-tenant accounts to an organisation
 * found by licence name, and check that the licence name is unique before mapping and saving.
 * Create also copies a CRMID from the organisation's latest account. Lookups by licence name or
 * organisation ID return the most recently modified match: Find methods return null when nothing
 * matches, and Get methods throw NotFoundException. Organisation-wide helpers rewrite CRMIDs or
 * stamp DeletedOn across every account of one organisation.
 */
using Dorlavex.Cloud.Models;
using Dorlavex.Cloud.Models.Accounts;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Cloud.Contexts
{
    public class AccountContext : CloudEntityContext<Account, Entities.Account>
    {
        internal AccountContext(CloudContext cloud)
            : base(cloud, cloud.Entities)
        {
        }

        public void Create(Account model)
        {
            // CreatedOn and ModifiedOn share one UTC instant, and DeletedOn is cleared so a new
            // account does not start out deleted.
            model.ModifiedOn = model.CreatedOn = DateTime.UtcNow;
            model.DeletedOn = null;

            // Zero means "no organisation", so the lookups below and the stored key see null
            // instead of 0.
            if (model.OrganisationID == 0)
                model.OrganisationID = null;

            // A multi-tenant account without an organisation is linked to the organisation
            // FindByName returns for its licence name. If there is none, OrganisationID stays
            // null.
            if (model.IsMT && model.OrganisationID == null)
            {
                var organisation = Cloud.Organisations.FindByName(model.LicenceName);
                if (organisation != null)
                {
                    model.OrganisationID = organisation.ID;
                }
            }

            // This runs after the organisation step, because that step can supply the
            // OrganisationID used here. For example, a new account for organisation 7 with no
            // CRMID takes the CRMID of organisation 7's most recently modified account, if that
            // CRMID is not blank.
            if (model.OrganisationID != null && string.IsNullOrWhiteSpace(model.CRMID))
            {
                var orgAccount = Cloud.Accounts.FindByOrgID(model.OrganisationID.Value);
                if (!string.IsNullOrWhiteSpace(orgAccount?.CRMID))
                {
                    model.CRMID = orgAccount.CRMID;
                }
            }

            // Validation comes after normalisation so the uniqueness check sees the final licence
            // name and organisation.
            Validate(model);

            var entity = new Entities.Account();
            MapModelToEntity(model, entity);
            Cloud.Entities.Accounts.Add(entity);
            Cloud.Entities.SaveChanges();
            // The key is read back after SaveChanges so the caller's model carries the stored ID.
            // A later CreateOrUpdate then routes that model to Update.
            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            var entity = GetEntityByID(id);
            Cloud.Entities.Accounts.Remove(entity);
            Cloud.Entities.SaveChanges();
        }

        public IEnumerable<Models.Account> GetAll()
        {
            var request = new PageRequest();
            return GetAll(request).Results;
        }

        public PageResponse<Models.Account> GetAll(PageRequest request, string search = null)
        {
            IQueryable<Entities.Account> accounts = Cloud.Entities.Accounts;
            if (!string.IsNullOrWhiteSpace(search))
            {
                // Case-insensitive substring match on the licence name. A blank search leaves
                // every account in the query.
                accounts = accounts.Where(a => a.LicenceName.ToLower().Contains(search.ToLower()));
            }

            var entities = Query(out int total, accounts, request).ToList();

            return new PageResponse<Models.Account>(CreateModelsFromEntities(entities), total);
        }

        public Models.Account GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public Models.Account GetByLicenceName(string licenceName)
        {
            var entity = GetEntityByLicenceName(licenceName);
            return CreateModelFromEntity(entity);
        }

        public Models.Account GetByOrgID(int orgId)
        {
            var entity = GetEntityByOrgID(orgId);
            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// Used by CreateOrUpdate for models with a non-zero ID. Unlike Create, it passes true to
        /// FindByName and keeps the CRMID the model supplies. It clears DeletedOn, so saving a
        /// soft-deleted account this way restores it.
        /// </summary>
        private void Update(Account model)
        {
            Validate(model);

            if (model.OrganisationID == 0)
                model.OrganisationID = null;

            if (model.IsMT && model.OrganisationID == null)
            {
                var organisation = Cloud.Organisations.FindByName(model.LicenceName, true);
                if (organisation != null)
                {
                    model.OrganisationID = organisation.ID;
                }
            }

            model.ModifiedOn = DateTime.UtcNow;
            model.DeletedOn = null;

            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            Cloud.Entities.SaveChanges();
        }

        /// <summary>
        /// Partial update. Only CRMID, DebtorID and OrganisationID are copied from the model, with
        /// 0 stored as null. ModifiedOn is refreshed and DeletedOn is cleared.
        /// </summary>
        public void Update(int id, UpdateableAccount model)
        {
            var entity = GetEntityByID(id);

            ModelValidator.PerformValidation(model, id);

            if (model.OrganisationID == 0)
                model.OrganisationID = null;

            entity.CRMID = model.CRMID;
            entity.DebtorID = model.DebtorID;
            entity.OrganisationID = model.OrganisationID;
            entity.ModifiedOn = DateTime.UtcNow;
            entity.DeletedOn = null;
            Cloud.Entities.SaveChanges();
        }

        public void UpdateAllHubSpotIDsForOrganisation(int organisationID, string hubSpotID)
        {
            // Gives every account of the organisation the same CRMID in one save. This matches the
            // value Create copies to new accounts of that organisation.
            Cloud.Entities.Accounts.Where(account => account.OrganisationID == organisationID).ForEach(account => { account.CRMID = hubSpotID; });
            Cloud.Entities.SaveChanges();
        }

        public void CreateOrUpdate(Account model)
        {
            if (model.ID == 0)
                Create(model);
            else
                Update(model);
        }

        public Models.Account FindByLicenceName(string licenceName)
        {
            var entity = FindEntityByLicenceName(licenceName);
            if (entity != null)
                return CreateModelFromEntity(entity);
            return null;
        }

        public int GetOrCreateIDByLicenceName(string licenceName)
        {
            var entity = FindEntityByLicenceName(licenceName);
            if (entity != null)
            {
                return entity.ID;
            }

            // The new account holds only the licence name and timestamps. It is saved without the
            // uniqueness validation that Create runs.
            entity = new Entities.Account()
            {
                LicenceName = licenceName
            };
            entity.CreatedOn = entity.ModifiedOn = DateTime.UtcNow;
            Cloud.Entities.Accounts.Add(entity);
            Cloud.Entities.SaveChanges();

            return entity.ID;
        }

        internal Entities.Account FindEntityByLicenceName(string licenceName)
        {
            // Case-insensitive match ordered by ModifiedOn. AsEnumerable moves LastOrDefault into
            // memory, so all matches are loaded and the most recently modified one is returned, or
            // null if none match. For example, 'Acme' modified earlier and 'ACME' modified later
            // both match 'acme', and the 'ACME' row is returned.
            return 
                Cloud.Entities.Accounts
                .Where(a => a.LicenceName.ToLower() == licenceName.ToLower())
                .OrderBy(a => a.ModifiedOn)
                .AsEnumerable()
                .LastOrDefault()
                ;
        }

        private Entities.Account GetEntityByLicenceName(string licenceName)
        {
            var entity = FindEntityByLicenceName(licenceName);
            if (entity == null)
                throw new NotFoundException(typeof(Models.Account));
            return entity;
        }

        private Entities.Account FindEntityByOrgID(int orgId)
        {
            return
                Cloud.Entities.Accounts
                .Where(a => a.OrganisationID == orgId)
                .OrderBy(a => a.ModifiedOn)
                .AsEnumerable()
                .LastOrDefault()
            ;
        }

        public Models.Account FindByOrgID(int orgId)
        {
            var entity = FindEntityByOrgID(orgId);
            if (entity != null)
                return CreateModelFromEntity(entity);
            return null;
        }

        private IQueryable<Entities.Account> FindAllByOrgID(int orgId)
        {
            IQueryable<Entities.Account> entities =
                Cloud.Entities.Accounts
                .Where(account => account.OrganisationID == orgId);
            return entities;
        }

        /// <summary>
        /// Soft delete: each account of the organisation gets DeletedOn and ModifiedOn set to the
        /// same instant and stays in the table. A later Update clears DeletedOn again.
        /// </summary>
        public void MarkAllAsDeletedForOrg(int orgId)
        {
            var now = DateTime.UtcNow;
            var entities = FindAllByOrgID(orgId);
            entities.ForEach(account => { account.DeletedOn = account.ModifiedOn = now; });
            Cloud.Entities.SaveChanges();
        }

        private Entities.Account GetEntityByOrgID(int orgId)
        {
            var entity = FindEntityByOrgID(orgId);
            if (entity == null)
                throw new NotFoundException(typeof(Models.Account));
            return entity;
        }

        private void Validate(Account model)
        {
            ModelValidator.PerformValidation(model, ValidateAccount);
        }

        private IEnumerable<Message> ValidateAccount(Account model)
        {
            var messages = new List<Message>();

            // Blank licence names skip the check. The model's own row is excluded so an update
            // does not clash with itself, while a new model with ID 0 is compared against every
            // account. 'Acme' and 'acme' count as the same name.
            if (!string.IsNullOrWhiteSpace(model.LicenceName))
            {
                if (Cloud.Entities.Accounts.Any(a =>
                    a.ID != model.ID
                    && a.LicenceName.ToLower() == model.LicenceName.ToLower()))
                {
                    messages.Add(new Message(nameof(Models.Account.LicenceName), MessageCode.NOT_UNIQUE));
                }
            }

            return messages;
        }
    }
}
