/*
 * Defines the GraphQL input for creating a rule and turns each parsed argument dictionary into a
 * RuleAndRelated value. ParseDictionary first uses RuleAndRelatedShared to pull the groups,
 * brackets, inclusions and exclusions lists out of the dictionary. MapFields then rewrites the
 * API-facing fields into entity form, and only after that is the remaining dictionary patched onto
 * a new RuleBuilder. The mapping helpers change the dictionary in place, and PatchRuleInput reuses
 * them through the protected MapFields.
 */
using System.Collections.Generic;

using GraphQL.Types;

using Dorlavex.Rebates.API.EnumTypes;
using Dorlavex.Rebates.Domain;
using Dorlavex.Rebates.Domain.CommandHandlers;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Patching;

namespace Dorlavex.Rebates.API.InputTypes
{
    public class CreateRuleInput
        : InputObjectGraphType
    {
        /// <summary>
        /// The ContainsKey checks in the mapping helpers look for these lower-case names, and the
        /// schema fields are registered under the same strings.
        /// </summary>
        private const string CumulativePeriodField = "cumulativePeriod";
        private const string ProRataField = "proRata";
        private const string StatusField = "status";

        public CreateRuleInput()
        {
            Field<StringGraphType>("Name");
            Field<StringGraphType>("Description");
            Field<EnumTypes.RuleType>("Type");
            Field<EnumTypes.RuleStatus>(StatusField);
            Field<EnumTypes.PaymentFrequency>("PaymentFrequency");
            Field<IntGraphType>("ParentId");
            Field<IntGraphType>("ProjectId");
            Field<StringGraphType>("BasedOnDimension");
            Field<StringGraphType>("BasedOnCode");
            Field<StringGraphType>("CategorizationDimension");
            Field<StringGraphType>("CategorizationCode");
            Field<DateTimeGraphType>("ValidFrom");
            Field<DateTimeGraphType>("ValidTo");
            Field<EnumTypes.CalculationMethod>("CalculationMethod");
            Field<CumulativePeriodType>(CumulativePeriodField);
            Field<DateGraphType>("CumulativePeriodStart");
            Field<BooleanGraphType>("IsRetrospective");
            Field<EnumTypes.RetrospectiveType>("RetrospectiveType");
            Field<DecimalGraphType>("RetrospectiveThreshold");
            Field<ProRataType>(ProRataField);
            Field<EnumTypes.PreviousPeriodType>("PreviousPeriod");
            Field<DateTimeGraphType>("PreviousPeriodStart");
            Field<DateTimeGraphType>("PreviousPeriodEnd");
            Field<IntGraphType>("SeasonalCalendarId");
            Field<EnumTypes.CalculationType>("CalculationType");
            Field<StringGraphType>("BasedOnMeasure");

            // Adds the brackets, exclusions, inclusions and groups list fields that
            // ParseDictionary later extracts.
            RuleAndRelatedShared.AddRelatedEntityFields(this);
        }


        public override object ParseDictionary(IDictionary<string, object> dictionary)
        {
            // The related lists are removed before mapping and patching, so the dictionary applied
            // to the RuleBuilder holds only rule fields.
            var groups = RuleAndRelatedShared.ExtractGroups(dictionary);

            var brackets = RuleAndRelatedShared.ExtractBrackets(dictionary);

            var inclusions = RuleAndRelatedShared.ExtractInclusions(dictionary);

            var exclusions = RuleAndRelatedShared.ExtractExclusions(dictionary);

            MapFields(dictionary);

            // At this point status, cumulativePeriod and proRata have been replaced by IsActive,
            // BracketPeriod and IsProRata, and the enum values have been converted.
            var ruleBuilder = new RuleBuilder().ApplyPatch(dictionary);

            return new RuleAndRelated(ruleBuilder, groups, brackets, inclusions, exclusions);
        }


        /// <summary>
        /// Each helper returns early when its field is absent, so a partial input maps only what it
        /// contains.
        /// </summary>
        protected static void MapFields(IDictionary<string, object> dictionary)
        {
            MapCumulativePeriod(dictionary);
            MapIsActive(dictionary);
            MapIsProRata(dictionary);
            MapPaymentFrequency(dictionary);
            MapPreviousYearBasedOn(dictionary);
        }
        
        private static void MapCumulativePeriod(IDictionary<string , object> dictionary)
        {
            // An absent field leaves the dictionary unchanged. A field that is present with a null
            // value still maps, and a null enum is passed to ToEntityEnum.
            if (!dictionary.ContainsKey(CumulativePeriodField))
            {
                return;
            }

            var cumulativePeriodValue = 
                dictionary.GetAndRemoveEntry<CumulativePeriodTypeEnum?>(CumulativePeriodField);

            // The cumulativePeriod entry is removed and its converted value is stored under
            // BracketPeriod, which renames the field.
            dictionary["BracketPeriod"] = cumulativePeriodValue.ToEntityEnum();
        }

        private static void MapIsActive(IDictionary<string, object> dictionary)
        {
            if (!dictionary.ContainsKey(StatusField))
            {
                return;
            }

            var ruleStatus = dictionary.GetAndRemoveEntry<RuleStatusEnum?>(StatusField);

            // Replaces the status enum with a boolean stored under IsActive and removes the status
            // entry.
            dictionary["IsActive"] = ruleStatus.ToBool();
        }

        private static void MapIsProRata(IDictionary<string, object> dictionary)
        {
            if (!dictionary.ContainsKey(ProRataField))
            {
                return;
            }

            var proRataValue = dictionary.GetAndRemoveEntry<ProRataTypeEnum?>(ProRataField);

            // Same pattern: proRata becomes the boolean IsProRata.
            dictionary["IsProRata"] = proRataValue.ToBool();
        }

        private static void MapPaymentFrequency(IDictionary<string, object> dictionary)
        {
            // Unlike the helpers above, this keeps the key in whatever casing was found and only
            // converts its value to the entity enum.
            var key = dictionary.GetKeyCaseInsensitive("PaymentFrequency");

            if (key == null)
            {
                return;
            }

            var paymentFrequencyValue =
                dictionary.GetAndRemoveEntry<PaymentFrequencyEnum?>(key);

            dictionary[key] = paymentFrequencyValue.ToEntityEnum();
        }

        private static void MapPreviousYearBasedOn(IDictionary<string, object> dictionary)
        {
            var key = dictionary.GetKeyCaseInsensitive("PreviousPeriod");

            if (key == null)
            {
                return;
            }

            var previousPeriodValue =
                dictionary.GetAndRemoveEntry<PreviousPeriodTypeEnum?>(key);

            // Stores the converted PreviousPeriod value back under the same key.
            dictionary[key] = previousPeriodValue.ToEntityEnum();
        }
    }
}
