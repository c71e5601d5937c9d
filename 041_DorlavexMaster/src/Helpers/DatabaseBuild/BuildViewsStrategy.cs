/*
 * Represents the choice of what a build does with views. Three shared instances are reachable
 * through static fields and by display name through Create. Two instances are equal when their
 * Name values are equal. NameLookup converts MaterializationStrategy enum names into the same
 * display names that Create accepts.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using System.Collections.Immutable;
using Dorlavex.Master.Models;
namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public abstract class BuildViewsStrategy : ValueObject
    {
        protected const string NO_ACTION_NAME = "No action";
        protected const string ALLOW_MATERIALISATION_NAME = "Allow materialisation";
        protected const string ALWAYS_NAME = "Always";

        /// <summary>
        /// Static initializers run in text order, so these fields must stay above strategyLookup or
        /// that lookup would hold nulls.
        /// </summary>
        public static BuildViewsStrategy NO_ACTION = new MaterializationOffTestOnStrategy();
        public static BuildViewsStrategy ALLOW_MATERIALISATION = new MaterializationOnTestOffStrategy();
        public static BuildViewsStrategy ALWAYS = new AlwaysMaterialiseStrategy();

        /// <summary>
        /// Example: "OffTestOn" maps to "No action", which Create then turns into NO_ACTION.
        /// </summary>
        public static readonly Dictionary<string, string> NameLookup = new Dictionary<string, string>
        {
            { MaterializationStrategy.OffTestOn.ToString(), NO_ACTION_NAME },
            { MaterializationStrategy.OnTestOff.ToString(), ALLOW_MATERIALISATION_NAME },
            { MaterializationStrategy.Always.ToString(), ALWAYS_NAME },
        };

        private static readonly IImmutableDictionary<string, Maybe<BuildViewsStrategy>> strategyLookup = new Dictionary<string, Maybe<BuildViewsStrategy>>
        {
            { NO_ACTION_NAME, NO_ACTION },
            { ALLOW_MATERIALISATION_NAME, ALLOW_MATERIALISATION },
            { ALWAYS_NAME, ALWAYS },
        }.ToImmutableDictionary();

        public abstract bool AllowMaterialisation { get; }

        public abstract BuildViewsStrategy GetAlternative();

        /// <summary>
        /// Null is handled first because a dictionary lookup with a null key throws. Any unmatched
        /// name gives None, and the match is exact and case-sensitive.
        /// </summary>
        public static Maybe<BuildViewsStrategy> Create(string strategyName)
        {
            if (strategyName == null)
            {
                return Maybe<BuildViewsStrategy>.None;
            }

            return strategyLookup.GetValueOrDefault(strategyName, Maybe<BuildViewsStrategy>.None);
        }

        /// <summary>
        /// Set by the subclasses; equality, hashing and ToString all depend on it.
        /// </summary>
        public string Name { get; protected set; }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return this.Name;
        }

        public override string ToString()
        {
            return Name;
        }

        public enum MaterializationStrategy
        {
            OffTestOn,
            OnTestOff,
            Always,
        }
    }
}
