/*
 * Equal or not equal; Equal is 0 and is the default.
 */
namespace Dorlavex.Master.Models.Users.Restrictions
{
    public enum Comparison
    {
        Equal,
        NotEqual
    }
}
