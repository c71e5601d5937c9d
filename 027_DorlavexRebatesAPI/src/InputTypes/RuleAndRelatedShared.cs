/*
 * Shared helpers for both rule inputs: they register the four related-entity list fields and
 * extract each of them from a parsed argument dictionary. Each Extract method removes its entry
 * and returns null when the field is absent or null; otherwise it converts the items. Brackets and
 * restrictions are built by applying each item dictionary as a patch to a fresh domain object,
 * using the single static PatchFactory. GetAndRemoveEntry is the lookup-and-remove step that both
 * rule inputs use throughout.
 */
using System.Collections.Generic;
using System.Linq;

using GraphQL.Types;

using Dorlavex.Rebates.Domain;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Patching;


namespace Dorlavex.Rebates.API.InputTypes
{
    public static class RuleAndRelatedShared
    {
        private const string BracketsField = "brackets";
        private const string ExclusionsField = "exclusions";
        private const string GroupsField = "groups";
        private const string InclusionsField = "inclusions";

        private static readonly PatchFactory PatchFactory = new PatchFactory();

        public static void AddRelatedEntityFields(InputObjectGraphType graphType)
        {
            // The lists may be omitted or null, but GraphQL rejects null items inside them.
            graphType.Field<ListGraphType<NonNullGraphType<BracketInput>>>(BracketsField);
            graphType.Field<ListGraphType<NonNullGraphType<RestrictionInput>>>(ExclusionsField);
            graphType.Field<ListGraphType<NonNullGraphType<RestrictionInput>>>(InclusionsField);
            graphType.Field<ListGraphType<NonNullGraphType<StringGraphType>>>(GroupsField);
        }

        public static BracketsBuilder ExtractBrackets(IDictionary<string, object> dictionary)
        {
            var bracketsField = dictionary.GetAndRemoveEntry<object[]>(BracketsField);

            // Null means the field was absent or null. An empty array still yields a builder with
            // no brackets.
            if (bracketsField == null)
            {
                return null;
            }

            // Cast is lazy, so an item that is not a Dictionary<string, object> throws only when
            // CreateBrackets iterates over it.
            return CreateBrackets(bracketsField.Cast<Dictionary<string, object>>(), PatchFactory);
        }

        public static IEnumerable<Restriction> ExtractExclusions(IDictionary<string, object> dictionary)
        {
            var exclusionsField = dictionary.GetAndRemoveEntry<object[]>(ExclusionsField);

            if (exclusionsField == null)
            {
                return null;
            }

            return CreateRestrictions(exclusionsField.Cast<Dictionary<string, object>>(), PatchFactory);
        }

        public static IEnumerable<string> ExtractGroups(IDictionary<string, object> dictionary)
        {
            var groupsField = dictionary.GetAndRemoveEntry<object[]>(GroupsField);

            if (groupsField == null)
            {
                return null;
            }

            // ToList materializes the strings here, so a non-string item throws at this point.
            return groupsField.Cast<string>().ToList();
        }

        public static IEnumerable<Restriction> ExtractInclusions(IDictionary<string, object> dictionary)
        {
            var inclusionsField = dictionary.GetAndRemoveEntry<object[]>(InclusionsField);

            if (inclusionsField == null)
            {
                return null;
            }

            return CreateRestrictions(inclusionsField.Cast<Dictionary<string, object>>(), PatchFactory);
        }

        public static T GetAndRemoveEntry<T>(this IDictionary<string, object> dictionary, string key)
        {
            // The lookup goes through GetKeyCaseInsensitive, so callers may pass the field name in
            // any casing.
            var adjustedKey = dictionary.GetKeyCaseInsensitive(key);

            if (adjustedKey == null)
            {
                // An absent key yields default(T): null for reference and nullable types, and 0
                // for int.
                return default;
            }

            var result = dictionary[adjustedKey];

            dictionary.Remove(adjustedKey);

            // The cast throws InvalidCastException on a type mismatch, and NullReferenceException
            // when a stored null is unboxed to a non-nullable value type.
            return (T)result;
        }


        private static BracketsBuilder CreateBrackets(
            IEnumerable<Dictionary<string, object>> bracketsField,
            PatchFactory patchFactory)
        {
            var inputs = new List<Domain.Entities.BracketInput>();
            
            foreach (var item in bracketsField)
            {
                // Each item is applied as a patch to a fresh domain BracketInput, which is not the
                // GraphQL type of the same name.
                var patch = patchFactory.Create<Domain.Entities.BracketInput>(item);

                var input = new Domain.Entities.BracketInput();

                patch.Apply(input);

                inputs.Add(input);
            }

            return new BracketsBuilder().WithBrackets(inputs);
        }

        private static IEnumerable<Restriction> CreateRestrictions(IEnumerable<Dictionary<string, object>> restrictionsField,
            PatchFactory patchFactory)
        {
            var restrictions = new List<Restriction>();

            foreach (var item in restrictionsField)
            {
                var patch = patchFactory.Create<Restriction>(item);

                var restriction = new Restriction();

                patch.Apply(restriction);

                restrictions.Add(restriction);
            }

            return restrictions;
        }

    }
}
