namespace Dorlavex.SharedModels.CustomActions
{
    /// <summary>
    /// A parameter's value with its type's name (a TypedParameterType name: Text, Secret or Private).
    /// </summary>
    public class TypedParameterDTO
    {
        public string Type { get; set; }

        public string Value { get; set; }
    }
}
