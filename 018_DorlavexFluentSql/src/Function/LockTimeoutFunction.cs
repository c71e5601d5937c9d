/*
 * Renders the @@LOCK_TIMEOUT global variable and inherits an empty child list.
 */
namespace Dorlavex.FluentSql.Function
{
    public class LockTimeoutFunction : ConfigurationFunction
    {
        public override string SQL => "@@LOCK_TIMEOUT";
    }
}
