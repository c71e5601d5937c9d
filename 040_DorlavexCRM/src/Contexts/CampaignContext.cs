/*
 * Campaign operations for the CRM, each reading or writing campaigns through the shared
 * CRMContext's Entity Framework context. Most public methods check access on CRM first; creation
 * needs a named permission, while the rest need only general CRM access. Create and Update
 * validate the model, stamp the audit fields, map the model onto the entity and save it. They then
 * save custom field values inside the same database transaction. Grid reads go through a grid
 * processor over the raw SQL connection rather than through Entity Framework.
 */
using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Helpers;
using Dorlavex.CRM.Helpers.GridProcessors;
using Dorlavex.CRM.Models;
using Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Dorlavex.CRM.Contexts
{
	public class CampaignContext : CRMEntityContext<Campaign, EFCampaign>
	{
		public CampaignContext(CRMContext crm)
			: base(crm, () => crm.Entities)
		{
		}

		private void AuthoriseCreate()
		{
			CRM.Authorise("CRM_CreateCampaign");
		}

		public void Create(Campaign model)
		{
			AuthoriseCreate();
			Validate(model);

			// The entity save and the custom field save share this transaction, so if either
			// throws before Commit, disposing the transaction rolls back the new campaign row.
			using (var transaction = CRM.Entities.Database.BeginTransaction())
			{
				model.CreatedByID = CRM.User.ID;
				model.CreatedOn = DateTime.UtcNow;
				model.ModifiedByID = CRM.User.ID;
				model.ModifiedOn = DateTime.UtcNow;

				var entity = new EFCampaign();
				MapModelToEntity(model, entity);

				CRM.Entities.EFCampaigns.Add(entity);
				CRM.Entities.SaveChanges();
				// The ID is read only after SaveChanges, which is when Entity Framework fills in a
				// store-generated key; the custom field values below are saved against it.
				model.ID = entity.ID;

				CustomisationUtilities.SaveCustomFieldValues(CRM, model.ID, "Campaign", model.CustomFieldValues);

				transaction.Commit();
			}
		}

		public void Delete(List<int> ids)
		{
			// Passes each ID to the single-ID Delete through the base class bulk helper, along
			// with the Name property name.
			ProcessBulkOperation(Delete, ids, nameof(EFCampaign.Name));
		}

		public void Delete(int id)
		{
			CRM.AuthoriseAccess();

			var campaign = GetEntityByID(id);
			CRM.Entities.EFCampaigns.Remove(campaign);
			CRM.Entities.SaveChanges();
		}

		public IEnumerable<int> GetAccessibleOwnerIDs()
		{
			// Goes through GetGrid, so the same access check applies, and reads the integer
			// "owner.id" column from each returned row.
			return GetGrid(GridRequestFilterUtilities.NewGridRequestForAccessibleOwnerIDs()).Item1.AsEnumerable()
				.Select(r => r.Field<int>("owner.id"));
		}

		public IEnumerable<Campaign> GetAll()
		{
			// Uses a default PageRequest and keeps only the Results, dropping the total count.
			var pageRequest = new PageRequest();
			return GetAll(pageRequest).Results;
		}

		public PageResponse<Campaign> GetAll(PageRequest request)
		{
			CRM.AuthoriseAccess();

			// Query returns the page of entities and reports the total count through its out
			// parameter.
			var campaigns = Query(out var count, request: request);

			return new PageResponse<Campaign>(CreateModelsFromEntities(campaigns), count);
		}

		public Campaign GetByID(int id, bool populateCustomFieldValues = true)
		{
			CRM.AuthoriseAccess();

			var entity = GetEntityByID(id);
			var model = CreateModelFromEntity(entity);

			// Custom field values are loaded over the SQL connection; callers that do not need
			// them can pass false to skip that query.
			if (populateCustomFieldValues)
				CustomisationUtilities.PopulateCustomFieldValues(id, "Campaign", model, CRM.Entities.EFCustomisations, CRM.SqlConnection);

			return model;
		}

		public (DataTable, int) GetGrid(GridRequest gridRequest)
		{
			CRM.AuthoriseAccess();

			var gridProcessor = new CampaignGridProcessor(CRM.SqlConnection, CRM.LazyOwners);
			gridProcessor.Process(gridRequest);

			return (gridProcessor.Result, gridProcessor.TotalCount);
		}

		public void Update(Campaign model)
		{
			CRM.AuthoriseAccess();
			Validate(model);

			// The stored entity is loaded before the transaction so its original creator and
			// creation time can overwrite whatever the model carries for them.
			var entity = GetEntityByID(model.ID);

			using (var transaction = CRM.Entities.Database.BeginTransaction())
			{
				model.CreatedByID = entity.CreatedByID;
				model.CreatedOn = entity.CreatedOn;
				model.ModifiedByID = CRM.User.ID;
				model.ModifiedOn = DateTime.UtcNow;

				MapModelToEntity(model, entity);
				CRM.Entities.SaveChanges();

				CustomisationUtilities.SaveCustomFieldValues(CRM, model.ID, "Campaign", model.CustomFieldValues);
				transaction.Commit();
			}
		}

		public void Validate(Campaign model)
		{
			// Model validation messages and custom field messages are collected together, so one
			// NotValidException reports every problem, keyed by the model ID.
			var results = ValidateModel(model);
			results.AddRange(CustomisationUtilities.ValidateCustomFieldValues(
				CRM,
				"Campaign",
				model));

			if (results.Any())
				throw new Shared.Exceptions.NotValidException(new Shared.Validation.Report("Campaign", model.ID.ToString(), results));
		}
	}
}
