/*
 * Manages contacts, each belonging to an account and matched to an organisation user ID within it.
 * Create and Update check that the account exists before mapping and saving. CreateOrUpdate
 * chooses between them by whether the model's ID is zero. Lookups by account and user use
 * SingleOrDefault, so each pair should identify at most one contact.
 */
using Dorlavex.Cloud.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Cloud.Contexts
{
    public class ContactContext : CloudEntityContext<Models.Contact, Entities.Contact>
    {
        public ContactContext(CloudContext cloud)
            : base(cloud, cloud.Entities)
        {
        }

        public void Create(Models.Contact model)
        {
            Validate(model);

            Entities.Contact entity = new Entities.Contact();
            MapModelToEntity(model, entity);
            Cloud.Entities.Contacts.Add(entity);
            Cloud.Entities.SaveChanges();
            // Copies the key assigned on save back into the caller's model.
            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            Entities.Contact entity = GetEntityByID(id);
            Cloud.Entities.Contacts.Remove(entity);
            Cloud.Entities.SaveChanges();
        }

        public IEnumerable<Models.Contact> GetAll()
        {
            var request = new PageRequest();
            return GetAll(request).Results;
        }

        public PageResponse<Models.Contact> GetAll(PageRequest request)
        {
            // Unfiltered: only the PageRequest is passed to Query.
            var entities = Query(out int total, request: request).ToList();
            return new PageResponse<Models.Contact>(CreateModelsFromEntities(entities), total);
        }

        public IEnumerable<Models.Contact> GetAllForAccount(int accountID)
        {
            var request = new PageRequest();
            return GetAllForAccount(accountID, request).Results;
        }

        public PageResponse<Models.Contact> GetAllForAccount(int accountID, PageRequest request)
        {
            // Restricts the query to the account's contacts before paging.
            IQueryable<Entities.Contact> contacts = Cloud.Entities.Contacts.Where(c => c.AccountID == accountID);
            var entities = Query(out int total, contacts, request);
            return new PageResponse<Models.Contact>(CreateModelsFromEntities(entities), total);
        }

        public Models.Contact GetByID(int contactID)
        {
            var entity = GetEntityByID(contactID);
            return CreateModelFromEntity(entity);
        }

        public void Update(Models.Contact model)
        {
            Validate(model);

            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            Cloud.Entities.SaveChanges();
        }

        public void CreateOrUpdate(Contact model)
        {
            // A zero ID means the contact is unsaved, so it goes to Create. Any other ID goes to
            // Update, which maps onto the stored row.
            if (model.ID == 0)
                Create(model);
            else
                Update(model);
        }

        public Models.Contact FindByUserIDInAccount(int accountID, int userID)
        {
            var entity = FindEntityByUserIDInAccount(accountID, userID);
            if (entity != null)
                return CreateModelFromEntity(entity);
            return null;
        }

        public int GetOrCreateIDByUserIDInAccount(int accountID, int userID)
        {
            var entity = FindEntityByUserIDInAccount(accountID, userID);
            if (entity != null)
            {
                return entity.ID;
            }

            // The new contact gets only the account and user IDs and skips Validate, so nothing
            // here checks that the account exists before saving.
            entity = new Entities.Contact()
            {
                AccountID = accountID,
                OrgUserID = userID
            };
            Cloud.Entities.Contacts.Add(entity);
            Cloud.Entities.SaveChanges();

            return entity.ID;
        }

        private Entities.Contact FindEntityByUserIDInAccount(int accountID, int userID)
        {
            // SingleOrDefault returns null when nothing matches and throws
            // InvalidOperationException if two contacts share the same account and user pair.
            var contact = Cloud.Entities.Contacts.SingleOrDefault(c => c.OrgUserID == userID && c.AccountID == accountID);
            return contact;
        }

        private void Validate(Models.Contact model)
        {
            // ValidateModel's messages are extended with a check that AccountID names an existing
            // account. Any message leads to a NotValidException whose report is keyed by the
            // contact's ID.
            var messages = ValidateModel(model);
            var account = Cloud.Accounts.FindEntityByID(model.AccountID);
            if (account == null)
                messages.Add(new Message(nameof(Contact.AccountID), MessageCode.INVALID_VALUE));
            if (messages.Any())
                throw new NotValidException(new Report(nameof(Contact), model.ID.ToString(), messages));
        }
    }
}
