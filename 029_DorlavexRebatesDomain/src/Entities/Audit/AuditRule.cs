/*
 * Flat snapshot of a rule together with its attachments, brackets, comments, restrictions and
 * groups. It is returned by the rule audit query and serialized to JSON by CreateAuditLog. Most
 * descriptive values are held as strings, so the stored JSON can be read without the domain types.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Rebates.Domain.Entities.Audit;

public class AuditRule
{
    public bool ActiveStatus { get; set; }
    public string AmountsPer { get; set; }
    public IEnumerable<AuditAttachment> Attachments { get; set; }
    public string BasedOnDimension { get; set; }
    public string BasedOnEntity { get; set; }
    public IEnumerable<AuditBracket> Brackets { get; set; }
    public string CalculationMethod { get; set; }
    public string CalculationType { get; set; }
    /// <summary>
    /// Nullable members left null are dropped from the JSON by CreateAuditLog's settings.
    /// Non-nullable ones such as ActiveStatus, ID and ValidFrom are written with their default
    /// values even when unset.
    /// </summary>
    public int? Calendar { get; set; }
    public IEnumerable<AuditComment> Comments { get; set; }
    public DateTime? CumulativePeriodStart { get; set; }
    /// <summary>
    /// Excludes and Includes share AuditRestriction, so only the property name tells them apart in
    /// the JSON.
    /// </summary>
    public IEnumerable<AuditRestriction> Excludes { get; set; }
    public IEnumerable<AuditGroup> Groups { get; set; }
    public int ID{ get; set; }
    public IEnumerable<AuditRestriction> Includes { get; set; }
    public bool IsDeletedStatus{ get; set; }
    public string ModifiedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string Name { get; set; }
    public string PaymentDimension { get; set; }
    public string PaymentEntity { get; set; }
    public string PaymentFrequency { get; set; }
    public string PreviousYear { get; set; }
    public int ProjectID { get; set; }
    public string ProjectName { get; set; }
    public bool? Prorata { get; set; }
    public bool? Retrospective { get; set; }
    public string RetrospectiveType { get; set; }
    public decimal? RetrospectiveThreshold { get; set; }
    public string Type { get; set; }
    public DateTime ValidFrom { get; set; }
    public DateTime? ValidTo { get; set; }
    public DateTime? VarianceEndMonth { get; set; }
    public DateTime? VarianceStartMonth { get; set; }
}
