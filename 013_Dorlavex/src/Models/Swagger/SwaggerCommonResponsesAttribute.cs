/*
 * Carries per-action settings that CommonResponsesFilter reads to decide which standard responses
 * to document and what their descriptions say.
 */
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Models.Swagger
{
    [AttributeUsage(
        AttributeTargets.Method,
        AllowMultiple = true)]
    public sealed class SwaggerCommonResponsesAttribute : Attribute
    {
        /// <summary>
        /// Every option is optional; any strings passed to parameters become the names used in the
        /// 404 description, and passing none leaves an empty list, so no 404 is documented.
        /// </summary>
        public SwaggerCommonResponsesAttribute(
            string badRequestDescription = null,
            ResponseTypes excludedResponseTypes = ResponseTypes.None,
            string modelName = null,
            string okDescription = null,
            params string[] parameters)
        {
            BadRequestDescription = badRequestDescription;
            ExcludedResponseTypes = excludedResponseTypes;
            ModelName = modelName;
            OkDescription = okDescription;
            PotentialNotFoundEntities = parameters?.ToList();
        }

        public string BadRequestDescription { get; }
        public ResponseTypes ExcludedResponseTypes { get; }
        public string ModelName { get; }
        public string OkDescription { get; }
        public List<string> PotentialNotFoundEntities { get; }

        /// <summary>
        /// Values are bit flags, so NotFound | BadRequest equals 3 and HasFlag tests each bit on
        /// its own.
        /// </summary>
        [Flags]
        public enum ResponseTypes
        {
            None = 0,
            NotFound = 1,
            BadRequest = 2
        }
    }
}
