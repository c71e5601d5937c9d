/*
 * Build-views strategy named ALWAYS_NAME that always allows materialisation and gives
 * BuildViewsStrategy.ALWAYS when an alternative strategy is requested.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public class AlwaysMaterialiseStrategy : BuildViewsStrategy
    {
        public AlwaysMaterialiseStrategy()
        {
            Name = ALWAYS_NAME;
        }

        public override bool AllowMaterialisation
        {
            get
            {
                return true;
            }
        }

        public override BuildViewsStrategy GetAlternative()
            => BuildViewsStrategy.ALWAYS;
    }
}
