/*
 * Four data operations with explicit values 0 to 3, which stay fixed if members are reordered.
 */
namespace Dorlavex.Master.Helpers.Installation
{
    public enum DmlMode
    {
        Select = 0,
        Insert = 1,
        Update = 2,
        Delete = 3
    }
}
