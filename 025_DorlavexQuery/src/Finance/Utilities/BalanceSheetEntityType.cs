namespace Dorlavex.Query.Finance.Utilities;

/// <summary>
/// Which balance a balance sheet entity function reads: the average of opening and closing, the
/// closing balance, or the movement between them.
/// </summary>
public enum BalanceSheetEntityType
{
    Average,
    Closing,
    Movement
}
