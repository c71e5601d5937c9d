/*
 * Five triggers with explicit values 0 to 4, which stay fixed if members move.
 */
namespace Dorlavex.Master.Loggers.CustomActions
{
    public enum CustomActionTrigger
	{
		Manual = 0,
		OtherCustomAction = 1,
		QueryScreen = 2,
		RebatesCalculation = 3,
		Schedule = 4
	}
}
