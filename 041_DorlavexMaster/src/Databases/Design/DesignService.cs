/*
 * Checks whether a transform expression typed against an item will work before it is used. The
 * flow is to look up the item, authorise against its source, and resolve core-database
 * placeholders in the text. The resolved text must then parse as a SQL expression, after which it
 * is run as a derived column in a real query over the item's data. The first failure becomes the
 * Result's error message. On success, the response echoes the item ID, the derived column's title
 * and the expression as submitted.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Repositories;
using Dorlavex.FluentSql.Expression;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Server.ItemData;
using Dorlavex.Sync.Server.Services;
using Shared.Sql.Connection;
using System;
using System.Data;

namespace Dorlavex.Master.Databases.Design
{
    public class DesignService : IDesignService
    {
        private readonly ISingleSourceAuthoriser _sourceAuthoriser;
        private readonly ISystemSettingRepository _systemSettingRepository;
        private readonly ISyncQueryUserConnectionFactory _connectionFactory;
        private readonly IInterimItemRepository _itemRepository;
        private readonly ICoreDatabasePlaceholderResolver _coreDatabasePlaceholderResolver;
        private readonly ISyncItemForDataQueryFactory _syncItemForDataQueryFactory;

        public DesignService(
            ISingleSourceAuthoriser sourceAuthoriser,
            ISystemSettingRepository systemSettingRepository,
            ISyncQueryUserConnectionFactory connectionFactory,
            IInterimItemRepository itemRepository,
            ICoreDatabasePlaceholderResolver coreDatabasePlaceholderResolver,
            ISyncItemForDataQueryFactory syncItemForDataQueryFactory
        )
        {
            _sourceAuthoriser = sourceAuthoriser;
            _systemSettingRepository = systemSettingRepository;
            _connectionFactory = connectionFactory;
            _itemRepository = itemRepository;
            _coreDatabasePlaceholderResolver = coreDatabasePlaceholderResolver;
            _syncItemForDataQueryFactory = syncItemForDataQueryFactory;
        }

        public Result<TransformColumnTestResponseDto> TestTransformExpression(TransformColumnTestRequestDto request)
        {
            var item = _itemRepository.GetByID(request.ItemID);
            // Authorisation against the item's source runs before any parsing or query building.
            _sourceAuthoriser.AuthoriseAnyActionWithItems(item.SourceID);
            // From here on, only the placeholder-resolved text is parsed and executed. The
            // response still returns the raw request.Expression.
            var expressionText = _coreDatabasePlaceholderResolver.GetPlaceholderResolvedString(request.Expression);

            // The parsed expression passed in as expr is not used afterwards, so this step only
            // acts as a gate. A parse failure returns its error, and no connection is opened.
            return TransformedColumnMap.AttemptToCreateSQLExpression(expressionText).Bind(expr =>
                AttemptToExecuteExpression(request, expressionText));
        }

        private Result<TransformColumnTestResponseDto> AttemptToExecuteExpression(TransformColumnTestRequestDto request, string expressionText)
        {
            var dataSourceWrapper = _syncItemForDataQueryFactory.Create(request.ItemID, request.ItemUsedAsBudgetItem, request.BudgetSplitType, request.WorkingDayCalendarID);
            // The column is built under a unique name derived from request.ColumnName. Its Title,
            // which may differ from the requested name, is what the response reports.
            var derivedColumn = dataSourceWrapper.DataSource.GetDerivedColumnWithUniqueName(request.ColumnName, expressionText);

            // The query selects from the item's data source, and paging is fixed at Skip 0 and
            // Take 0 before ToString renders the SQL.
            var dataQuery = new SyncItemQuery(dataSourceWrapper.DataSource)
            {
                Skip = 0,
                Take = 0
            };
            // The derived column is the only output column this method adds to the query.
            dataQuery.AddOutputColumn(derivedColumn);

            return Result.Try(() =>
            {
                using (var connection = _connectionFactory.CreateSqlConnection(true))
                {
                    // The returned table is discarded, because only whether execution throws
                    // matters. The timeout is the Build_Sql_Timeout setting in seconds.
                    connection.DataTable(dataQuery.ToString(), TimeSpan.FromSeconds(_systemSettingRepository.Build_Sql_Timeout));
                }
            },
            ex => ex.InnerException?.Message ?? ex.Message
            ).Map(() => new TransformColumnTestResponseDto
            {
                ID = request.ItemID,
                TransformedColumnName = derivedColumn.Title,
                TransformedColumnExpression = request.Expression
            });
        }
    }
}
