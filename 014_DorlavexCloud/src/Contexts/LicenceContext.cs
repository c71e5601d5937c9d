/*
 * Creates, lists and validates licence records whose key is produced by an injected licence
 * helper. Create and read need the Administration_Generate_Licence permission, and Delete reuses
 * the create check. Create validates the model and stamps the UTC creation time and the current
 * user. It then asks the helper for a key built from the name, counts and feature flags, stores
 * the entity and copies back its ID. Validate combines model validation, a duplicate-record check
 * and per-count checks delegated to the helper, and throws one NotValidException listing every
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Cloud.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using Dorlavex.Master.Licencing;

namespace Dorlavex.Cloud.Contexts
{
    public class LicenceContext : CloudEntityContext<Licence, Entities.Licence>
    {
        /// <summary>
        /// The helper supplies both key generation and the count rules; it is set once in the
        /// constructor.
        /// </summary>
        private ILicenceHelper LicenceHelper { get; }

        public LicenceContext(CloudContext cloud, ILicenceHelper licenceHelper)
            : base(cloud, cloud.Entities)
        {
            LicenceHelper = licenceHelper;
        }

        private void AuthoriseCreate()
        {
            if (Cloud.IsAuthorised("Administration_Generate_Licence"))
                return;

            throw new NotAuthorisedException();
        }

        private void AuthoriseRead()
        {
            if (Cloud.IsAuthorised("Administration_Generate_Licence"))
                return;

            throw new NotAuthorisedException();
        }

        public void Create(Licence model)
        {
            AuthoriseCreate();
            Validate(model);

            // These fields are filled after Validate, so validation sees the model without them
            // and never checks the key.
            model.CreatedOn = DateTime.UtcNow;
            model.CreatedByID = Cloud.User.ID;
            // The key is generated from the same name, counts and flags that MapModelToEntity
            // stores below.
            model.LicenceKey = LicenceHelper.GenerateLicenceKey(
                model.LicenceName, 
                model.LicenceCount, 
                model.LicenceViewerCount, 
                model.LicenceCRMCount, 
                model.LicenceRebatesCount, 
                model.LicenceFinancialStatements,
                model.LicenceBudgetingAndForecasting);

            var entity = new Entities.Licence();
            MapModelToEntity(model, entity);
            Cloud.Entities.Licences.Add(entity);
            Cloud.Entities.SaveChanges();
            model.ID = entity.ID;
        }

        [Obsolete("Currently only used by test code. Please clean up as needed before use in production code.")]
        public void Delete(int id)
        {
            // Deletion is gated by the create permission; there is no separate delete check.
            AuthoriseCreate();
            var entity = GetEntityByID(id);
            Cloud.Entities.Licences.Remove(entity);
            Cloud.Entities.SaveChanges();
        }

        public IEnumerable<Licence> GetAll(string search = null)
        {
            var request = new PageRequest();
            return GetAll(request, search).Results;
        }

        public PageResponse<Licence> GetAll(PageRequest request, string search = null)
        {
            AuthoriseRead();
            var licences = Cloud.Entities.Licences.AsQueryable();
            // A blank or whitespace search is ignored. Otherwise it matches any licence whose name
            // contains the text, ignoring case, so 'acme' finds 'Acme Ltd'.
            if (!string.IsNullOrWhiteSpace(search))
                licences = licences.Where(l => l.LicenceName.ToLower().Contains(search.ToLower()));
            var entities = Query(out int count, licences, request);
            return new PageResponse<Licence>(CreateModelsFromEntities(entities), count);
        }

        public Licence GetByID(int id)
        {
            AuthoriseRead();
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        private List<Message> ValidateLicenceCounts(Licence model)
        {
            var messages = new List<Message>();

            int fullLicenceCount = model.LicenceCount;
            // Optional counts default to 0 when null, so an absent viewer count is checked as '0'.
            int viewerLicenceCount = model.LicenceViewerCount.GetValueOrDefault();
            int crmLicenceCount = model.LicenceCRMCount.GetValueOrDefault();
            int rebatesLicenceCount = model.LicenceRebatesCount.GetValueOrDefault();

            // Each count goes to the helper as a string with a second argument of 0. A non-null
            // result is the failure reason and is recorded under that count's property name.
            string fullLicenceCountFailureReason = LicenceHelper.ValidateFullLicenceCountString(fullLicenceCount.ToString(), 0);
            string viewerLicenceCountFailureReason = LicenceHelper.ValidateViewerLicenceCountString(viewerLicenceCount.ToString(), 0);
            string crmLicenceCountFailureReason = LicenceHelper.ValidateCRMLicenceCountString(crmLicenceCount.ToString(), 0);
            string rebatesLicenceCountFailureReason = LicenceHelper.ValidateRebatesLicenceCountString(rebatesLicenceCount.ToString(), 0);

            if (fullLicenceCountFailureReason != null)
                messages.Add(new Message(nameof(model.LicenceCount), fullLicenceCountFailureReason));
            if (viewerLicenceCountFailureReason != null)
                messages.Add(new Message(nameof(model.LicenceViewerCount), viewerLicenceCountFailureReason));
            if (crmLicenceCountFailureReason != null)
                messages.Add(new Message(nameof(model.LicenceCRMCount), crmLicenceCountFailureReason));
            if (rebatesLicenceCountFailureReason != null)
                messages.Add(new Message(nameof(model.LicenceRebatesCount), rebatesLicenceCountFailureReason));

            return messages;
        }

        private void Validate(Licence model)
        {
            var messages = ValidateModel(model);
            
            // A licence is a duplicate only when another row has the same name (ignoring case) and
            // identical counts and feature flags. Example: with 'Acme' and 10 full licences
            // stored, 'ACME' with 10 and the same other values fails, but 'Acme' with 11 passes.
            if(Cloud.Entities.Licences.Any(licence => 
                     licence.ID != model.ID 
                     && licence.LicenceName.ToLower() == model.LicenceName.ToLower()
                     && licence.LicenceCount == model.LicenceCount 
                     && licence.LicenceViewerCount == model.LicenceViewerCount 
                     && licence.LicenceCRMCount == model.LicenceCRMCount
                     && licence.LicenceRebatesCount == model.LicenceRebatesCount
                     && licence.LicenceFinancialStatements == model.LicenceFinancialStatements
                     && licence.LicenceBudgetingAndForecasting == model.LicenceBudgetingAndForecasting))
            {
                messages.Add(new Message(nameof(model.LicenceName), "DUPLICATE_LICENCE_ENTRY_EXISTS"));
            }

            // Count failures are appended after the duplicate check, so one exception reports all
            // problems together.
            messages.AddRange(ValidateLicenceCounts(model));

            if (messages.Any())
                throw new NotValidException(new Report(nameof(Licence), model.ID.ToString(), messages));
        }
    }
}
