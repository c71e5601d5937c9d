/*
 * Names the three kinds a TypedParameterDTO's Type string holds.
 */
namespace Dorlavex.SharedModels.CustomActions
{
    public enum TypedParameterType
    {
        Text,
        Secret,
        Private
    }
}
