/*
 * Publishes the rebate rule entity as a GraphQL object type. Plain columns map straight through,
 * and enum-like values are converted by extension methods. Related data (display names, groups,
 * parent rule, transaction flags, brackets, inclusions, exclusions and comments) is fetched
 * through data loaders. Each loader is registered on the request's loader context under a fixed
 * key, so every rule in one response adds its key to one shared batch. Each batch function opens
 * its own Autofac child scope, resolves a query handler, awaits it, and then disposes the scope.
 */
using Autofac;
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using Dorlavex.Rebates.API.EnumTypes;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.QueryHandlers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.API.QueryTypes
{
    public sealed class Rule : ObjectGraphType<Domain.Entities.Rule>
    {
        /// <summary>
        /// Kept beyond the constructor because the batch functions run later, during query
        /// execution, and each one starts a child scope from this root.
        /// </summary>
        private readonly ILifetimeScope _lifetimeScope;

        /// <summary>
        /// The accessor is captured by the resolver closures, and its Context is read only when a
        /// field resolves, so loaders belong to the request being executed rather than to this type
        /// instance.
        /// </summary>
        public Rule(ILifetimeScope lifetimeScope, IDataLoaderContextAccessor accessor)
        {
            _lifetimeScope = lifetimeScope;

            Field(r => r.Id);
            Field(r => r.Name);
            Field(r => r.Description, true);
            Field<RuleType>("Type");
            Field(r => r.BasedOnDimension);
            Field(r => r.BasedOnCode);

            // Skips the loader and returns null when either the dimension or the code is blank. It
            // uses the same loader key as CategorizationName, so with two rules that each have
            // both references set, up to four keys go to one handler call.
            Field<StringGraphType>("BasedOnName")
                .Resolve(context =>
                {
                    if (string.IsNullOrWhiteSpace(context.Source.BasedOnDimension) ||
                        string.IsNullOrWhiteSpace(context.Source.BasedOnCode))
                    {
                        return null;
                    }

                    return accessor.Context
                                   .GetOrAddBatchLoader<EntityIdentifierWithProjectId, string>(nameof(GetEntityNamesWithProjectIdsAsync), GetEntityNamesWithProjectIdsAsync)
                                   .LoadAsync(new EntityIdentifierWithProjectId(context.Source.ProjectId, new EntityIdentifier(context.Source.BasedOnDimension, context.Source.BasedOnCode)));
                });

            Field(r => r.LastPosted, true);
            // IsActive is converted to the RuleStatus enum by FromBool. The field is non-null, so
            // the conversion must always yield a value.
            Field<RuleStatusEnum>("status", r => r.IsActive.FromBool(), false, typeof(EnumTypes.RuleStatus));

            // No longer using this. Marked for deprecation. If, removed, update
            // 'Set_created_and_modified_fields_for_new_rule' (permission 97) trigger to not
            // include the 'TransactionStartMonth' column
            Field(r => r.TransactionStartMonth, true)
                .DeprecationReason("Believed to not be used, nor needed.");
                
            // No longer using this. Marked for deprecation. If, removed, update
            // 'Set_created_and_modified_fields_for_new_rule' (permission 97) trigger to not
            // include the 'TransactionEndMonth' column
            Field(r => r.TransactionEndMonth, true)
                .DeprecationReason("Believed to not be used, nor needed.");

            Field(r => r.ParentId, true);
            Field(r => r.Created, true);
            Field(r => r.CreatedBy, true);
            Field(r => r.Modified, true);
            Field(r => r.ModifiedBy, true);
            Field(r => r.ProjectId);
            // Converts the entity's payment frequency through FromEntityEnum. Like status, it is
            // declared non-null.
            Field<PaymentFrequencyEnum>("paymentFrequency", r => r.PaymentFrequency.FromEntityEnum(), false, typeof(EnumTypes.PaymentFrequency));
            Field(r => r.CategorizationDimension, true);
            Field(r => r.CategorizationCode, true);

            Field<StringGraphType>("CategorizationName")
                .Resolve(context =>
                {
                    if (string.IsNullOrWhiteSpace(context.Source.CategorizationDimension) ||
                        string.IsNullOrWhiteSpace(context.Source.CategorizationCode))
                    {
                        return null;
                    }

                    return accessor.Context
                                   .GetOrAddBatchLoader<EntityIdentifierWithProjectId, string>(nameof(GetEntityNamesWithProjectIdsAsync), GetEntityNamesWithProjectIdsAsync)
                                   .LoadAsync(new EntityIdentifierWithProjectId(context.Source.ProjectId, new EntityIdentifier(context.Source.CategorizationDimension, context.Source.CategorizationCode)));
                });

            Field(r => r.ValidFrom);

            // Will be nullable until we can remove the nullable bit in the database given the
            // documented behaviour is 'r.ValidTo = r.ValidTo.HasValue ? r.ValidTo.Value : DateTime.MaxValue;'
            Field(r => r.ValidTo, true);

            // May be null: 12603
            Field(r => r.CalculationMethod, true, typeof(CalculationMethod));
            // The GraphQL name differs from the source property: cumulativePeriod is read from
            // BracketPeriod and may be null.
            Field<CumulativePeriodTypeEnum?>("cumulativePeriod", r => r.BracketPeriod.FromEntityEnum(), true, typeof(CumulativePeriodType));
            // May be null: 12603
            Field(r => r.CumulativePeriodStart, true, typeof(DateGraphType));
            Field(r => r.BasedOnMeasure, true);
            Field(r => r.IsRetrospective);
            // May be null: 12603
            Field(r => r.RetrospectiveType, true, typeof(EnumTypes.RetrospectiveType));
            // May be null: 12603
            Field(r => r.RetrospectiveThreshold, true);
            // The reported pro-rata type depends on both IsProRata and SeasonalCalendarId, so
            // changing either value can change this field.
            Field<ProRataTypeEnum>("proRata", r => r.IsProRata.FromIsProRataAndSeasonalId(r.SeasonalCalendarId), false, typeof(EnumTypes.ProRataType));
            Field<PreviousPeriodTypeEnum?>(
                "previousPeriod", r => r.PreviousPeriod.FromEntityEnum(), true, typeof(EnumTypes.PreviousPeriodType)
            );
            Field(r => r.PreviousPeriodStart, true);
            Field(r => r.PreviousPeriodEnd, true);
            Field(r => r.CalculationType, true, typeof(EnumTypes.CalculationType));

            Field(r => r.SeasonalCalendarId, true);

            // A collection loader expects the handler to return a lookup keyed by rule id. A rule
            // with no entries gets an empty sequence, because an ILookup indexer returns an empty
            // sequence for a missing key.
            Field<ListGraphType<GroupType>>("Groups")
                .Resolve(context => accessor.Context.GetOrAddCollectionBatchLoader<int, Domain.Entities.Group>(nameof(GetGroupsByRuleIdsAsync), GetGroupsByRuleIdsAsync).LoadAsync(context.Source.Id));

            // The loader is fetched before the ParentId check, so it is registered even when no
            // rule has a parent. Rules without a parent return null without adding a key. Because
            // Parent is itself a Rule, nested Parent selections go back through this same loader
            // key.
            Field<Rule>("Parent")
                .Resolve(context =>
                {
                    // The string key must match on every call so that all parent lookups in a
                    // request share one batch.
                    var dataLoader = accessor.Context.GetOrAddBatchLoader<int, Domain.Entities.Rule>("GetParentRuleByIdAsync", GetRulesByIdsAsync);

                    if (!context.Source.ParentId.HasValue) return null;

                    return dataLoader.LoadAsync(context.Source.ParentId.Value);
                });

            // Declared non-null, so the handler's dictionary is expected to give a value for each
            // rule id requested.
            Field<NonNullGraphType<BooleanGraphType>>("HasPostedTransactions")
                .Resolve(context => accessor.Context.GetOrAddBatchLoader<int, bool>(nameof(GetHasPostedTransactionsByRuleIdsAsync), GetHasPostedTransactionsByRuleIdsAsync).LoadAsync(context.Source.Id));

            Field<NonNullGraphType<BooleanGraphType>>("HasUnpostedTransactions")
                .Resolve(context => accessor.Context.GetOrAddBatchLoader<int, bool>(nameof(GetHasUnpostedTransactionsByRuleIdsAsync), GetHasUnpostedTransactionsByRuleIdsAsync).LoadAsync(context.Source.Id));

            Field<ListGraphType<BracketType>>("Brackets")
                .Resolve(context => accessor.Context.GetOrAddCollectionBatchLoader<int, Bracket>(nameof(GetBracketsByRuleIdsAsync), GetBracketsByRuleIdsAsync).LoadAsync(context.Source.Id));

            // Inclusions and Exclusions share RestrictionType, but each has its own loader key and
            // handler, so they are batched separately.
            Field<ListGraphType<RestrictionType>>("Inclusions")
                .Resolve(context => accessor.Context.GetOrAddCollectionBatchLoader<int, Restriction>(nameof(GetInclusionsByRuleIdsAsync), GetInclusionsByRuleIdsAsync).LoadAsync(context.Source.Id));
            
            Field<ListGraphType<RestrictionType>>("Exclusions")
                .Resolve(context => accessor.Context.GetOrAddCollectionBatchLoader<int, Restriction>(nameof(GetExclusionsByRuleIdsAsync), GetExclusionsByRuleIdsAsync).LoadAsync(context.Source.Id));

            // The list is nullable, but its items are non-null, so a null comment inside the
            // lookup would fail that element.
            Field<ListGraphType<NonNullGraphType<Comment>>>("Comments")
                .Resolve(context => accessor.Context.GetOrAddCollectionBatchLoader<int, Domain.Entities.Comment>(nameof(GetCommentsByRuleIdsAsync), GetCommentsByRuleIdsAsync).LoadAsync(context.Source.Id));
        }

        /// <summary>
        /// Receives every rule id collected for this key in the current batch. The child scope
        /// limits the handler's dependencies to this one call and disposes them once the awaited
        /// result is ready.
        /// </summary>
        private async Task<IDictionary<int, bool>> GetHasPostedTransactionsByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            await using var scope = _lifetimeScope.BeginLifetimeScope();
            return await scope.Resolve<IGetHasPostedTransactionsByRules>().HandleAsync(new GetHasPostedTransactionsByRulesQuery(ruleIds));

        }

        private async Task<IDictionary<int, bool>> GetHasUnpostedTransactionsByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            await using var scope = _lifetimeScope.BeginLifetimeScope();
            return await scope.Resolve<IGetHasUnpostedTransactionsByRules>().HandleAsync(new GetHasUnpostedTransactionsByRulesQuery(ruleIds));
        }

        /// <summary>
        /// Returns a lookup rather than a dictionary because one rule can own many brackets.
        /// </summary>
        private async Task<ILookup<int, Bracket>> GetBracketsByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            await using var scope = _lifetimeScope.BeginLifetimeScope();
            return await scope.Resolve<IGetBracketsByRules>().HandleAsync(new GetBracketsByRulesQuery(ruleIds));
        }

        /// <summary>
        /// Used by the Parent field, so the ids passed in here are parent ids. The returned
        /// dictionary maps each one to its rule.
        /// </summary>
        private async Task<IDictionary<int, Domain.Entities.Rule>> GetRulesByIdsAsync(IEnumerable<int> ruleIds)
        {
            await using var scope = _lifetimeScope.BeginLifetimeScope();
            return await scope.Resolve<IGetRulesByIds>().HandleAsync(new GetRulesByIdsQuery(ruleIds));
        }

        private async Task<ILookup<int, Domain.Entities.Comment>> GetCommentsByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            await using var scope = _lifetimeScope.BeginLifetimeScope();
            return await scope.Resolve<IGetCommentsByRules>().HandleAsync(new GetCommentsByRulesQuery(ruleIds));
        }

        private async Task<ILookup<int, Restriction>> GetExclusionsByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            await using var scope = _lifetimeScope.BeginLifetimeScope();
            return await scope.Resolve<IGetExclusionsByRules>().HandleAsync(new GetExclusionsByRulesQuery(ruleIds));
        }

        private async Task<ILookup<int, Domain.Entities.Group>> GetGroupsByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            await using var scope = _lifetimeScope.BeginLifetimeScope();
            return await scope.Resolve<IGetGroupsByRules>().HandleAsync(new GetGroupsByRulesQuery(ruleIds));
        }

        /// <summary>
        /// Keys combine the project id with the dimension and code, so the same code in two
        /// projects is looked up as two separate entries. The results feed both BasedOnName and
        /// CategorizationName.
        /// </summary>
        private async Task<IDictionary<EntityIdentifierWithProjectId, string>> GetEntityNamesWithProjectIdsAsync(IEnumerable<EntityIdentifierWithProjectId> entityIdentifiers)
        {
            await using var scope = _lifetimeScope.BeginLifetimeScope();
            return await scope.Resolve<IGetEntityNamesByProjectIds>().HandleAsync(new GetEntityNamesByProjectIdsQuery(entityIdentifiers));
        }

        /// <summary>
        /// Same pattern as the exclusions loader, but it resolves the inclusions handler, so the
        /// two restriction sets never mix.
        /// </summary>
        private async Task<ILookup<int, Restriction>> GetInclusionsByRuleIdsAsync(IEnumerable<int> ruleIds)
        {
            await using var scope = _lifetimeScope.BeginLifetimeScope();
            return await scope.Resolve<IGetInclusionsByRules>().HandleAsync(new GetInclusionsByRulesQuery(ruleIds));
        }
    }
}
