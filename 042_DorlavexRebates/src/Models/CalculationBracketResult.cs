/*
 * Carries the outcome for one bracket: the percentage and fixed rebate amounts, the transactions
 * that fell in it with their quantity and amount, and the retrospective and pro-rata settings.
 */
using System.Collections.Generic;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Models;

public class CalculationBracketResult
{
    public decimal PercentageAmount { get; set; }

    public decimal FixedAmount { get; set; }

    /// <summary>
    /// Starts as an empty list, so instances made by the public constructor can take details
    /// without a null check.
    /// </summary>
    public IList<CalculationResultTransaction> TransactionDetails
    {
        get; set;
    } = new List<CalculationResultTransaction>();

    public bool Retrospective { get; set; }

    public RetrospectiveType? RetrospectiveType { get; set; }

    public decimal? RetrospectiveThreshold { get; set; }

    public CalculationBracket Bracket { get; set; }

    public decimal TransactionQuantity { get; set; }

    public decimal TransactionAmount { get; set; }

    public bool ProRata { get; set; }


    /// <summary>
    /// Sets every property except RetrospectiveType and RetrospectiveThreshold, which stay null,
    /// and replaces the default list with the one given.
    /// </summary>
    private CalculationBracketResult(decimal percentageAmount, decimal fixedAmount, IList<CalculationResultTransaction> transactionDetails, bool retrospective, CalculationBracket bracket, decimal transactionQuantity, decimal transactionAmount, bool proRata)
    {
        PercentageAmount = percentageAmount;
        FixedAmount = fixedAmount;
        TransactionDetails = transactionDetails;
        Retrospective = retrospective;
        Bracket = bracket;
        TransactionQuantity = transactionQuantity;
        TransactionAmount = transactionAmount;
        ProRata = proRata;
    }

    public CalculationBracketResult()
    {
    }
}
