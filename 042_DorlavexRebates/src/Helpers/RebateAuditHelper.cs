/*
 * Flattens a rebate record and its related setup, groups, restrictions, attachments and bracket
 * data into one audit object, then serializes it to a JSON string. The public builder reads
 * navigation properties directly, so the rebate must arrive with RBTSetup and RBTMasterDetail
 * loaded and its restriction and attachment collections non-null. Restrictions, attachments,
 * comments and brackets are sorted before mapping, which gives them an order that does not depend
 * on load order. A private helper turns the bracket header's calculation type into a
 * previous-period label.
 */
using Newtonsoft.Json;
using Dorlavex.Rebates.Data.EnumTypes;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Entities.Audit;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using System;
using System.Linq;

namespace Dorlavex.Rebates.Helpers
{
	public static class RebateAuditHelper
	{
		/// <summary>
		/// isDeleting only sets IsDeletedStatus. Every other field is read from the rebate, and the
		/// method only returns the string without storing it.
		/// </summary>
		public static string BuildAuditModel(RBTMasterHeader rebate, bool isDeleting = false)
		{
			var rbtSetup = rebate.RBTSetup;

			// Groups stays null when RBTGroups is null. Fields read through RBTBracketHeader are
			// null when the header is absent, except CalculationType: there, null == 0 is false,
			// so a rebate without a header still gets the BasedVolumePercentage name.
			var rebateAudit = new AuditRule
			{
				ID = rebate.ID,
				ProjectID = rbtSetup.ID,
				ProjectName = rbtSetup.Name,
				ModifiedOn = rbtSetup.ModifiedOn,
				ModifiedBy = rbtSetup.ModifiedBy,
				Name = rebate.Code,
				Type = Enum.GetName(typeof(RebateType), rebate.Type),
				IsDeletedStatus = isDeleting,
				ActiveStatus = rebate.Active,
				ValidFrom = rebate.RBTMasterDetail.DateFrom,
				ValidTo = rebate.RBTMasterDetail.DateTo,
				Groups = rebate.RBTGroups?.Select(group => new AuditGroup
				{
					ID = group.ID,
					Description = group.Description
				}),
				Includes = rebate.RBTMasterRestrictIncludes.OrderBy(inc => inc.RestrictBasedOn?.MappedToName).ThenBy(inc => inc.RestrictLinkField).Select(inc => new AuditRestriction
				{
					Dimension = inc.RestrictBasedOn?.MappedToName,
					Entity = inc.RestrictLinkField
				}),
				Excludes = rebate.RBTMasterRestrictExcludes.OrderBy(exc => exc.RestrictBasedOn?.MappedToName).ThenBy(exc => exc.RestrictLinkField).Select(exc => new AuditRestriction
				{
					Dimension = exc.RestrictBasedOn?.MappedToName,
					Entity = exc.RestrictLinkField
				}),
				BasedOnDimension = rebate.CalculationBasedOn?.MappedToName,
				BasedOnEntity = rebate.BasedOnLinkField,
				Prorata = rebate.RBTMasterDetail.RBTBracketHeader?.ProRata,
				Retrospective = rebate.RBTMasterDetail.RBTBracketHeader?.Retrospective,
				RetrospectiveType = rebate.RBTMasterDetail.RBTBracketHeader?.RetrospectiveType,
				RetrospectiveThreshold = rebate.RBTMasterDetail.RBTBracketHeader?.RetrospectiveThreshold,
				PaymentFrequency = rebate.PaymentFrequency == null ? null : Enum.GetName(typeof(RebatePaymentFrequencyType), rebate.PaymentFrequency),
				PaymentDimension = rebate.RBTMasterDetail.BasedOn?.MappedToName,
				PaymentEntity = rebate.RBTMasterDetail.BasedOnLinkField,
				Attachments = rebate.RBTMasterAttachments.Where(ra => ra.AttachmentType == RebateAttachmentType.Attachment).OrderBy(ra => ra.AttachmentName).Select(ra => new AuditAttachment
				{
					AttachmentFilename = ra.AttachmentName,
					Note = ra.Note
				}),
				Comments = rebate.RBTMasterAttachments.Where(ra => ra.AttachmentType == RebateAttachmentType.Comment).OrderBy(ra => ra.DateAdded).Select(ra => new AuditComment
				{
					Note = ra.Note
				}),
				AmountsPer = rebate.RBTMasterDetail.RBTBracketHeader != null ? Enum.GetName(typeof(BracketPeriodType), rebate.RBTMasterDetail.RBTBracketHeader.BracketPeriodID) : null,
				CumulativePeriodStart = rebate.RBTMasterDetail.RBTBracketHeader?.CumulativePeriodStart,
				CalculationMethod = rebate.RBTMasterDetail.RBTBracketHeader != null ? Enum.GetName(typeof(BracketCalculationMethod), rebate.RBTMasterDetail.RBTBracketHeader.CalculationMethodID) : null,
				CalculationType = rebate.RBTMasterDetail.RBTBracketHeader?.CalculationTypeID == 0 ? Enum.GetName(typeof(Data.EnumTypes.CalculationType), Data.EnumTypes.CalculationType.ValueBasesAmount) : Enum.GetName(typeof(Data.EnumTypes.CalculationType), Data.EnumTypes.CalculationType.BasedVolumePercentage),
				Calendar = rebate.RBTMasterDetail.RBTBracketHeader?.SeasonalCalendarID,
				Brackets = rebate.RBTMasterDetail.RBTBracketHeader?.RBTBracketDetails != null ? rebate.RBTMasterDetail.RBTBracketHeader.RBTBracketDetails.OrderBy(bd=>bd.BracketFromAmount).ThenBy(bd=>bd.BracketToAmount).Select(bd =>
				{
					// Each bound prefers the growth percentage, then the amount, then a sentinel.
					// For example, PercentageGrowthFrom null and BracketFromAmount 500 gives
					// "500", and both null gives "MIN". A missing percentage becomes 0. Because
					// null amounts sort first, open-ended brackets lead the list.
					return new AuditBracket
					{
						ValueFrom = bd.PercentageGrowthFrom?.ToString() ?? bd.BracketFromAmount?.ToString() ?? "MIN",
						ValueTo = bd.PercentageGrowthTo?.ToString() ?? bd.BracketToAmount?.ToString() ?? "MAX",
						Percentage = bd.BracketPercentage ?? 0
					};
				}) : null,
				VarianceStartMonth = rebate.RBTMasterDetail.RBTBracketHeader?.ReferencePeriodStartMonth,
				VarianceEndMonth = rebate.RBTMasterDetail.RBTBracketHeader?.ReferencePeriodEndMonth,
				PreviousYear = rebate.RBTMasterDetail.RBTBracketHeader != null ? GetPreviousYearBasedOn((BracketCalculationType)rebate.RBTMasterDetail.RBTBracketHeader.CalculationTypeID) : null
			};
			// The Select queries above are lazy and are enumerated here. Ignoring nulls drops
			// absent fields, such as every bracket-header field when there is no header, instead
			// of writing them as null.
			return JsonConvert.SerializeObject(rebateAudit, new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore
			});
		}

		/// <summary>
		/// The caller casts the raw CalculationTypeID to BracketCalculationType. Any value not
		/// matched below returns null, so PreviousYear is left out of the JSON.
		/// </summary>
		private static string GetPreviousYearBasedOn(BracketCalculationType bracketCalculationType)
		{
			switch(bracketCalculationType)
			{
				case BracketCalculationType.ValuePeriodOverPeriod:
					return Enum.GetName(typeof(Data.EnumTypes.PreviousPeriodType), Data.EnumTypes.PreviousPeriodType.SamePeriodLastYear);
				case BracketCalculationType.BasedVolumePercentage:
					return Enum.GetName(typeof(Data.EnumTypes.PreviousPeriodType), Data.EnumTypes.PreviousPeriodType.LastYear);
				case BracketCalculationType.ValueBasesAmount:
					return Enum.GetName(typeof(Data.EnumTypes.PreviousPeriodType), Data.EnumTypes.PreviousPeriodType.CurrentYearValue);
				default:
					return null;
			}
		}
	}
}
