using System;
using Newtonsoft.Json;
using Vogen;

namespace Dorlavex.ETL.PostSyncActions
{
    [ValueObject(typeof(int), conversions: Conversions.NewtonsoftJson)]
    [Instance(name: "None", value: 0)]
    public partial struct PostSyncActionId : IComparable
    {
        /// <summary>
        /// Parsing throws on text that is not an integer, and the result must still be greater than
        /// zero.
        /// </summary>
        public static implicit operator PostSyncActionId(string value) => From(int.Parse(value));
        
        private static Validation Validate(int value)
        {
            // The None instance holds 0, which this rule would reject, so it can only come from
            // the predefined instance.
            if (value <= 0)
            {
                return Validation.Invalid("Post-sync Action ID must be greater than zero.");
            }
            return Validation.Ok;
        }

        // PostSyncActionIdNewtonsoftJsonConverter: the one Vogen generates from the conversions argument stands (it reads through __Deserialize, so Validate runs and a JSON null gives null).
    }
}
