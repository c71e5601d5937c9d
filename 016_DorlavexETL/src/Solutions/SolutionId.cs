using System;
using Newtonsoft.Json;
using Vogen;

namespace Dorlavex.ETL.Solutions
{
    [ValueObject(typeof(int), conversions: Conversions.NewtonsoftJson)]
    [Instance(name: "None", value: 0)]
    public partial struct SolutionId : IComparable
    {
        /// <summary>
        /// int.Parse throws on non-numeric text, and "0" or a negative number then fails Validate.
        /// </summary>
        public static implicit operator SolutionId(string value) => From(int.Parse(value));
        
        private static Validation Validate(int value)
        {
            // Zero is rejected here even though the None instance holds 0, so None exists only as
            // a predefined instance and is never built from input.
            if (value <= 0)
            {
                return Validation.Invalid("Solution ID must be greater than zero.");
            }
            return Validation.Ok;
        }

        // SolutionIdNewtonsoftJsonConverter: the one Vogen generates from the conversions argument stands (it reads through __Deserialize, so Validate runs and a JSON null gives null).
    }
}
