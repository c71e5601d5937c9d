/*
 * Records snapshots of a custom action's code as history rows, each stamped with the requesting
 * user and a UTC time from the injected provider. Each public method either checks superuser
 * authorisation itself or reaches a method that does: CreateFromCustomAction goes through Create,
 * and CreateFromCustomActionUpdate goes through GetLatestForCustomActionID.
 * CreateFromCustomActionUpdate writes nothing unless the code changed. When the stored history is
 * missing or out of step, it first backfills the previous code, so the newest row always holds the
 * updated code.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models.History;
using Dorlavex.SharedModels;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using System;
using System.Linq;

using static Dorlavex.MultiLingual.LanguageResources.Language;

namespace Dorlavex.Master.Contexts.Histories
{
	public class CustomActionHistoryContext : EntityContext<CustomActionHistory, EFCustomActionHistory>, ICustomActionHistoryContext
	{
		private IMasterEntities MasterEntities { get; }
		private IAuthorisationRequestor AuthorisationRequestor { get; }
		private IDateTimeProvider DateTimeProvider { get; }

		public CustomActionHistoryContext(IMasterEntities masterEntities, IAuthorisationRequestor authorisationRequestor, IDateTimeProvider dateTimeProvider) : base(masterEntities)
		{
			MasterEntities = masterEntities;
			AuthorisationRequestor = authorisationRequestor;
			DateTimeProvider = dateTimeProvider;
		}

		/// <summary>
		/// Each call commits its own row with SaveChanges, so a backfill row and the following
		/// update row are saved separately.
		/// </summary>
		public void Create(CustomActionHistory model)
		{
			AuthorisationRequestor.AuthoriseSuperuser();
			Validate(model);

			var entity = new EFCustomActionHistory();
			MapModelToEntity(model, entity);
			MasterEntities.EFCustomActionHistories.Add(entity);
			MasterEntities.SaveChanges();
			// The store assigns the ID only during SaveChanges, so it is copied back to give
			// callers the new row's identity.
			model.ID = entity.ID;
		}

		public void CreateFromCustomActionUpdate(Models.CustomAction updatedModel, Models.CustomAction previousModel, string comment)
		{
			// The comparison is ordinal and case-sensitive. A null updated code throws a
			// NullReferenceException here.
			if (updatedModel.Code.Equals(previousModel.Code))
			{
				return;
			}

			// Example: if the latest history code is "A", the previous code "B" and the updated
			// code "C", then "B" is written with the mismatch comment and then "C". If the latest
			// code is already "B", only "C" is written.
			var latest = GetLatestForCustomActionID(updatedModel.ID);

			if (latest == null)
			{
				CreateFromCustomAction(previousModel, CustomActionHadNoHistory);
			}
			else if (!previousModel.Code.Equals(latest.Code))
			{
				CreateFromCustomAction(previousModel, CustomActionCodeDidNotMatchLatestHistory);
			}

			CreateFromCustomAction(updatedModel, comment);
		}

		/// <summary>
		/// This method itself does no authorisation check; Create performs it before validating.
		/// </summary>
		public void CreateFromCustomAction(Models.CustomAction customActionModel, string comment)
		{
			var customActionHistory = new CustomActionHistory
			{
				Code = customActionModel.Code,
				CustomActionID = customActionModel.ID,
				Username = AuthorisationRequestor.Username,
				UserID = AuthorisationRequestor.ID,
				Comment = comment,
				ModifiedOn = DateTimeProvider.GetDateTimeUtcNow()
			};

			Create(customActionHistory);
		}

		public CustomActionHistory GetByID(int id)
		{
			AuthorisationRequestor.AuthoriseSuperuser();

			var entity = GetEntityByID(id);

			return CreateModelFromEntity(entity);
		}

		public CustomActionHistory GetLatestForCustomActionID(int customActionID)
		{
			AuthorisationRequestor.AuthoriseSuperuser();

			// All history rows for the action are loaded into memory before the newest one is
			// picked.
			var entities = MasterEntities.EFCustomActionHistories.Where(caHist => caHist.CustomActionID == customActionID).ToList();

			if (!entities.Any())
			{
				return null;
			}

			var latestModifiedOn = entities.Max(caHist => caHist.ModifiedOn);
			// If several rows share the maximum ModifiedOn, the first one in list order is
			// returned.
			var entity = entities.FirstOrDefault(caHist => caHist.ModifiedOn.Equals(latestModifiedOn));

			return CreateModelFromEntity(entity);
		}

		public PageResponse<CustomActionHistory> GetAllForCustomAction(PageRequest request, int customActionID)
		{
			AuthorisationRequestor.AuthoriseSuperuser();

			var query = MasterEntities.EFCustomActionHistories.Where(caHist => caHist.CustomActionID == customActionID);
			// Paging and the total count come from EntityQueryFactory, applied to the filtered
			// query.
			var (entities, count) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(query, request);

			return new PageResponse<CustomActionHistory>(CreateModelsFromEntities(entities), count);
		}

		public void PatchCustomActionHistoryComment(int historyID, string comment)
		{
			AuthorisationRequestor.AuthoriseSuperuser();

			var history = GetEntityByID(historyID);

			// Only the comment changes on the tracked entity. SaveChanges then persists it.
			history.Comment = comment;
			MasterEntities.SaveChanges();
		}

		private void Validate(CustomActionHistory model)
		{
			// All errors are gathered first, and then reported together in one NotValidException.
			var errors = ValidateModel(model);

			if (errors.Any())
			{
				throw new NotValidException(new Report("CustomActionHistory", model.ID.ToString(), errors));
			}
		}
	}
}
