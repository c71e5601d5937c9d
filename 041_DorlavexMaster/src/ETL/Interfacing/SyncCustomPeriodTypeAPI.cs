/*
 * Reloads the custom periods of every custom period type bound to a sync source and item,
 * replacing each type's stored periods with the item's rows. Callers can first check whether an
 * item is attached to any type and check the item's column layout. The load method then handles
 * each type on its own and collects failure text instead of throwing, and SubmitFailureReport logs
 * that text as one error. All types share one MasterEntities context, so a failed save is undone
 * in that context before the next type is tried.
 */
namespace Dorlavex.Master.ETL.Interfacing
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using Shared.EF.Transactions;
	using Shared.Extensions;
	using Shared.Logging.Logger.ApplicationErrors;
	using Shared.Transactions;
	using Shared.Validation;
	using Dorlavex.Master.Abstractions;
	using Dorlavex.Master.Contexts;
	using Dorlavex.Master.Contexts.Interfaces;
	using Dorlavex.Master.CustomPeriods;
	using Dorlavex.Master.Entities;
	using Dorlavex.Master.Helpers;
	using Dorlavex.Models.DefinedPeriods;
	using Shared.App.Session;
	using Shared.Exceptions;

	internal class SyncCustomPeriodTypeAPI : ISyncCustomPeriodTypeAPI
	{
		public SyncCustomPeriodTypeAPI(
			IMasterEntities masterEntities,
			ICustomPeriodContext customPeriodContext,
			ICustomPeriodTypeContext customPeriodTypeContext,
			IDefinedPeriodContext definedPeriodContext,
			ISynchronisationFactory synchronisationFactory,
			IApplicationErrorLogger logErrorLogger,
			IDatabaseMetadataProvider databaseMetadataProvider,
			IOrganisationProvider organisationProvider,
			IDatabaseRepository databaseRepository
			)
		{
			MasterEntities = masterEntities;
			CustomPeriodContext = customPeriodContext;
			CustomPeriodTypeContext = customPeriodTypeContext;
			DefinedPeriodContext = definedPeriodContext;
			SynchronisationFactory = synchronisationFactory;
			LogErrorLogger = logErrorLogger;
			DatabaseMetadataProvider = databaseMetadataProvider;
			OrganisationProvider = organisationProvider;
			DatabaseRepository = databaseRepository;
		}

		private IMasterEntities MasterEntities { get; }

		private ICustomPeriodContext CustomPeriodContext { get; }

		private ICustomPeriodTypeContext CustomPeriodTypeContext { get; }

		private IDefinedPeriodContext DefinedPeriodContext { get; }

		private ISynchronisationFactory SynchronisationFactory { get; }

		private IApplicationErrorLogger LogErrorLogger { get; }

		private IDatabaseMetadataProvider DatabaseMetadataProvider { get; }

		private IDatabaseRepository DatabaseRepository { get; }

		private IOrganisationProvider OrganisationProvider { get; }


		public bool IsItemAttachedToCustomPeriodType(string sourceName, string itemName) => MasterEntities.CustomPeriodTypes
			.Any(x => x.SyncSourceName == sourceName && x.SyncItemName == itemName);

		/// <summary>
		/// Returns a list of layout problems with duplicates removed. An empty result means the
		/// item has exactly Name (text), Start (date), End (date) and Year (integer), with names
		/// compared after ToLower.
		/// </summary>
		public IEnumerable<Message> GetValidationMessagesForSyncItemStructure(DataColumnCollection columns)
		{
			var messages = new HashSet<Message>();

			// The count check is separate from the per-column checks. A five-column item with
			// correct first four columns gets only the count message, while a two-column item gets
			// the count message plus the third- and fourth-column messages.
			if (columns.Count != 4)
			{
				messages.Add(new Message("Item must have four columns."));
			}

			// Testing Count before indexing avoids an index error on short column sets.
			if (columns.Count < 1 || columns[0].ColumnName.ToLower() != "name" || !columns[0].IsTypeText())
			{
				messages.Add(new Message("Item's first column must be 'Name' and be a text type."));
			}

			if (columns.Count < 2 || columns[1].ColumnName.ToLower() != "start" || !columns[1].IsTypeDate())
			{
				messages.Add(new Message("Item's second column must be 'Start' and be a date type."));
			}

			if (columns.Count < 3 || columns[2].ColumnName.ToLower() != "end" || !columns[2].IsTypeDate())
			{
				messages.Add(new Message("Item's third column must be 'End' and be a date type."));
			}

			if (columns.Count < 4 || columns[3].ColumnName.ToLower() != "year" || !columns[3].IsTypeInteger())
			{
				messages.Add(new Message("Item's fourth column must be 'Year' and be an integer type."));
			}

			return messages.ToList();
		}

		/// <summary>
		/// Returns one entry for each type that failed validation or saving. Types whose rows match
		/// their stored periods add nothing.
		/// </summary>
		public IEnumerable<string> FailSafeLoadCustomPeriodsWithValidation(string sourceName, string itemName, DataRowCollection itemData)
		{
			List<string> report = new();
			List<CustomPeriodType> customPeriodTypes = MasterEntities.CustomPeriodTypes
				.Where(x => x.SyncSourceName == sourceName && x.SyncItemName == itemName)
				.ToList();

			foreach (var customPeriodType in customPeriodTypes)
			{
				List<CustomPeriod> customPeriodsFromDataSource = new();

				// Rows are read by position, in the order the layout check expects, and the list
				// is rebuilt for each type so every type gets its own CustomPeriod objects. A null
				// Start or End becomes default DateTime, a null Year becomes 0, and End is moved
				// to the end of its day.
				foreach (DataRow row in itemData)
				{
					customPeriodsFromDataSource.Add(new CustomPeriod()
					{
						Name = row[0].ToString().Trim(),
						StartAt = row[1] != DBNull.Value ? (DateTime)row[1] : default,
						EndAt = row[2] != DBNull.Value ? ((DateTime)row[2]).EndOfDayForSqlServer() : default,
						CustomYear = row[3] == DBNull.Value ? 0 : (int)row[3],
						CustomPeriodType = customPeriodType
					});
				}
				try
				{
					// A BulkOperationException becomes one message: a header naming the type,
					// source and item, followed by every report's messages. The loop then goes on
					// to the next type without touching the database.
					new CustomPeriodsCollectionValidator().Validate(customPeriodsFromDataSource);
				}
				catch (BulkOperationException ex)
				{
					string message = $"Failed to update the custom period type '{customPeriodType.Name}' from {sourceName}, {itemName}." +
							Environment.NewLine +
							string.Join(
								Environment.NewLine,
								ex.Reports.Select(r => string.Join<Message>(Environment.NewLine, r.Messages)));

					report.Add(message);

					continue;
				}

				try
				{
					// The synchronisation key joins the type ID and the organisation subdomain, so
					// type 7 in subdomain "x" gives "custom_period_type_7_x".
					using (ISynchronisation syncRef = SynchronisationFactory.Create(MasterEntities, $"custom_period_type_{customPeriodType.ID}_{OrganisationProvider.Organisation.Subdomain}"))
					{
						CustomPeriodCollection loadedCustomPeriods = new(customPeriodType.CustomPeriods);
						CustomPeriodCollection newCustomPeriods = new(customPeriodsFromDataSource);

						//if no changes, then move on to next item
						if (newCustomPeriods.ContentsEqual(loadedCustomPeriods))
						{
							// Leaving here disposes syncRef without calling Complete and also
							// skips the defined-period synchronisation for this type.
							continue;
						}

						// replace content
						try
						{
							// One SaveChanges call commits both the removal of the old periods and
							// the addition of the new ones.
							MasterEntities.CustomPeriods.RemoveRange(loadedCustomPeriods);
							MasterEntities.CustomPeriods.AddRange(customPeriodsFromDataSource);
							MasterEntities.SaveChanges();
						}
						catch
						{
							// Return the shared context to its state before this type's changes.
							MasterEntities.CustomPeriods.RemoveRange(customPeriodsFromDataSource);
							// After the new periods are removed from the pending changes, the old
							// periods are attached again before the exception is rethrown to the
							// outer catch, which records it and moves on.
							foreach (var customPeriod in loadedCustomPeriods)
							{
								MasterEntities.CustomPeriods.Attach(customPeriod);
							}
							throw;
						}

						// Reached only after a successful save.
						syncRef.Complete();
					}

					// Runs after the synchronisation scope is disposed, and only when the periods
					// changed. It rebuilds the defined periods for this type and fetches metadata
					// for each database through DatabaseMetadataProvider.
					new DefinedPeriodsSynchroniser(
						DatabaseRepository,
						CustomPeriodContext,
						CustomPeriodTypeContext,
						DefinedPeriodContext,
						database => DatabaseMetadataProvider.GetMetadata(database.ID))
						.Handle(new DefinedPeriodsSynchroniserCommand() { CustomPeriodType = customPeriodType.ID });
				}
				catch (Exception e)
				{
					// Any exception from saving or from defined-period synchronisation becomes a
					// report entry, so one failing type does not stop the rest.
					report.Add(e.GetMessage(true, true));
					continue;
				}
			}

			return report;
		}

		/// <summary>
		/// A null or empty report logs nothing. Otherwise all entries are joined with newlines and
		/// logged as a single error labelled "Exception".
		/// </summary>
		public void SubmitFailureReport(IEnumerable<string> report)
		{
			if (report == null || !report.Any())
			{
				return;
			}

			LogErrorLogger.LogError(string.Join(Environment.NewLine, report), "Exception");
		}
	}
}
