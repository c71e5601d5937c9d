/*
 * Maps the command's statement model to an entity, gives it a fresh GlobalID and picks its
 * top-level-dimension id, then builds one "Group" detail per group name and adds the entity to the
 * set without saving. How the details are built depends on the statement type. For "Profit and
 * Loss" exactly one group is flagged as revenue when any names exist. For "Balance Sheet" no group
 * is flagged. Any other type throws before anything is added.
 */
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Extensions;
using Dorlavex.FS.Models;
using Dorlavex.FS.StatementStructure;
using Dorlavex.Identity;
using Shared.CQS;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.FS.Handlers.CreateStatementWithDetails
{
	internal class CreateStatementWithDetailsHandler : ICommandHandler<CreateStatementWithDetailsCommand>
	{
		private static readonly string[] REVENUE_AND_INCOME = new[] { "Revenue", "Income" };

		public CreateStatementWithDetailsHandler(DbSet<EFStatement> dbSetStatement, IMapper mapper)
		{
			DbSetStatement = dbSetStatement ?? throw new ArgumentNullException(nameof(dbSetStatement));
			Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
		}

		private DbSet<EFStatement> DbSetStatement { get; }
		private IMapper Mapper { get; }

		public void Handle(CreateStatementWithDetailsCommand command)
		{
			var statement = Mapper.Map<EFStatement>(command.Statement);
			statement.GlobalID = Guid.NewGuid();
			// The id already stored for this database's top-level dimension is reused; when the
			// lookup returns null a new Guid is generated instead.
			statement.TopLevelDimensionGlobalID = DbSetStatement.GetTLDGlobalIdIfExists(DatabaseId.From(statement.DatabaseID), statement.TopLevelDimension) ?? Guid.NewGuid();
			statement.Details = ConvertEntityListToStatementDetails(command.Statement.Type, command.GroupNames);
			DbSetStatement.Add(statement);
		}

		private ICollection<EFStatementDetail> ConvertEntityListToStatementDetails(string type, IEnumerable<string> entityList)
		{
			switch (type)
			{
				case "Profit and Loss":
					return CreateStatementDetails(entityList, GetEntitiesToIsRevenueMap(entityList));
				case "Balance Sheet":
					return CreateStatementDetails(entityList, null, false);
				default:
					throw new InvalidOperationException($"Cannot create details for type ({type}).");
			}
		}

		/// <summary>
		/// Identifiers start at "a", and each following one comes from
		/// GetNextIdentifierForStatementDetail, which is given every detail built so far; for that
		/// reason the whole list is remapped on each pass. Sequence counts from 0 in input order.
		/// The map is only read when isProfitAndLoss is true, so the Balance Sheet path can pass
		/// null.
		/// </summary>
		private List<EFStatementDetail> CreateStatementDetails(IEnumerable<string> entityList, IDictionary<string, bool> entityToIsRevMap = null, bool isProfitAndLoss = true)
		{
			var identifier = "a";
			var sequence = 0;
			var statementDetails = new List<EFStatementDetail>();
			foreach (var entityName in entityList)
			{
				statementDetails.Add(new EFStatementDetail
				{
					Identifier = identifier,
					Name = entityName,
					IsRevenue = isProfitAndLoss ? entityToIsRevMap[entityName] : false,
					Sequence = sequence,
					Type = "Group",
				});
				identifier = new GetNextIdentifierForStatementDetail().Handle(new GetNextIdentifierForStatementDetailQuery() { CurrentStatementDetails = Mapper.Map<List<FS.Models.StatementDetail>>(statementDetails) });
				sequence++;
			}
			return statementDetails;
		}

		/// <summary>
		/// Chooses one revenue group. An exact, case-sensitive "Revenue" wins first. Otherwise the
		/// first key, in dictionary order, that contains "revenue" or "income" in any case is
		/// flagged, and the break stops there. Otherwise the first name in the list is flagged. For
		/// example, ["Sales", "Other income", "Costs"] flags only "Other income". Duplicate names
		/// make ToDictionary throw, and an empty list returns an empty map.
		/// </summary>
		private static IDictionary<string, bool> GetEntitiesToIsRevenueMap(IEnumerable<string> entityList)
		{
			var result = entityList.ToDictionary(entityName => entityName, entityName => entityName == "Revenue");
			if (!result.Values.Any(isRevenue => isRevenue))
			{
				foreach (var entityNameToIsRevenue in result)
				{
					var entityName = entityNameToIsRevenue.Key;
					if (REVENUE_AND_INCOME.Any(s => entityName.ToLowerInvariant().Contains(s.ToLowerInvariant())))
					{
						result[entityName] = true;
						break;
					}
				}
			}
			if (!result.Values.Any(isRev => isRev) && entityList.Any())
			{
				result[entityList.First()] = true;
			}

			return result;
		}
	}
}
