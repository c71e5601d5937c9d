/*
 * Checks that a RestrictionXml has at least one dimension, one stream and one measure. It yields
 * one message for each list that is null or empty, and yields nothing for a null input.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.QueryModels;
using Shared.Validation;

namespace Dorlavex.Master.Models.RestrictionXmlUtilities
{
    public class RestrictionXmlValidator : IRestrictionXmlValidator
    {
        public IEnumerable<Message> GetValidationMessages(RestrictionXml toValidate)
        {
            // As an iterator, none of these checks run until the caller enumerates the result.
            if (toValidate == null) yield break;

            if (DoesListHaveNoItems(toValidate.Dimensions))
            {
                yield return new Message("RestrictionXml", "RESTRICTION_MUST_CONTAIN_AT_LEAST_ONE_DIMENSION");
            }

            if (DoesListHaveNoItems(toValidate.Streams))
            {
                yield return new Message("RestrictionXml", "RESTRICTION_MUST_CONTAIN_AT_LEAST_ONE_STREAM");
            }

            if (DoesListHaveNoItems(toValidate.Measures))
            {
                yield return new Message("RestrictionXml", "RESTRICTION_MUST_CONTAIN_AT_LEAST_ONE_MEASURE");
            }
        }

        /// <summary>
        /// A null list counts as empty, so it produces the same message as a list with no items.
        /// </summary>
        private static bool DoesListHaveNoItems(List<RestrictionXml.ListItem> listItems) => listItems == null || !listItems.Any();
    }
}
