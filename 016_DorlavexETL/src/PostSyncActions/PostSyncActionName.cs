/*
 * Wraps a post-sync action name as a Vogen string value object: NormalizeInput trims the input
 * before Validate rejects null, empty or over-250-character results. A separate comparer matches
 * names case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using Vogen;

namespace Dorlavex.ETL.PostSyncActions
{
	[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
    public partial struct PostSyncActionName
    {
        private static Validation Validate(string value)
        {
            if (value == null)
            {
                return Validation.Invalid("Post-sync Action Name cannot be null.");
            }

            // Trimming runs first, so a whitespace-only name such as "   " arrives here as "" and
            // fails.
            if (value.Length == 0)
            {
                return Validation.Invalid("Post-sync Action Name cannot be empty.");
            }

            if (value.Length > 250)
            {
                return Validation.Invalid("Post-sync Action Name cannot be longer than 250 characters.");
            }

            return Validation.Ok;
        }

        /// <summary>
        /// Null stays null so Validate can report it.
        /// </summary>
        private static string NormalizeInput(string input) => input?.Trim()!;

        // PostSyncActionNameNewtonsoftJsonConverter: the one Vogen generates from the conversions argument stands (it reads through __Deserialize, so Validate runs and a JSON null gives null).
    }

    public class PostSyncActionNameComparer : IEqualityComparer<PostSyncActionName>
	{
        public bool Equals(PostSyncActionName x, PostSyncActionName y) => StringComparer.OrdinalIgnoreCase.Equals(x.Value, y.Value);
        /// <summary>
        /// Hashes with the same ignore-case comparer, so "Orders" and "ORDERS" hash alike, as
        /// equality requires.
        /// </summary>
        public int GetHashCode(PostSyncActionName obj) => StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Value);
    }
}
