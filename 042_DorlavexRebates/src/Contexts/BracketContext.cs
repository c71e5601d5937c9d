/*
 * Saves and deletes the bracket detail rows of a rebate, mapping between the Bracket model and the
 * RBTBracketDetail entity and linking each row to the rebate's bracket header. Create validates
 * the model, maps it, saves it, and then copies the new ID back onto the model. Creating and
 * deleting both reach the header the same way: from the rebate's master header, through its single
 * master detail. Validation gathers all of its messages and throws once.
 */
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using Shared.Exceptions;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Rebates.Contexts
{
    public class BracketContext : EntityContext<Bracket, RBTBracketDetail>
    {
        internal BracketContext(RebatesContext rebates) : base(rebates)
        {
            // Pairs each Bracket property name with the RBTBracketDetail property that corresponds
            // to it.
            ModelToEntityPropertiesMap = new Dictionary<string, string>
            {
                {nameof(Bracket.AmountFrom), nameof(RBTBracketDetail.BracketFromAmount)},
                {nameof(Bracket.AmountTo), nameof(RBTBracketDetail.BracketToAmount)},
                {nameof(Bracket.FixedAmount), nameof(RBTBracketDetail.BracketFixedAmount)},
                {nameof(Bracket.Percentage), nameof(RBTBracketDetail.BracketPercentage)}
            };
        }

        public void Create(Bracket model)
        {
            Validate(model);

            var dbBracketDetail = new RBTBracketDetail();

            MapModelToEntity(model, dbBracketDetail);

            Rebates.Entities.RBTBracketDetails.Add(dbBracketDetail);
            Rebates.Entities.SaveChanges();

            // The ID is read only after SaveChanges, once the saved row has been given its ID.
            model.ID = dbBracketDetail.ID;
        }

        /// <summary>
        /// When save is false, the removals stay pending in the context until the caller saves. If
        /// the rebate has no bracket header, nothing is removed, but a requested save still runs.
        /// </summary>
        public void DeleteAllForRebate(int rebateID, bool save)
        {
            var dbBracketHeader = GetBracketHeaderForRebate(rebateID);

            if (dbBracketHeader != null)
            {
                // Works over a snapshot because removing entities can change the navigation
                // collection while it is being enumerated.
                var dbBracketDetails = dbBracketHeader.RBTBracketDetails.ToList();

                foreach (var dbBracketDetail in dbBracketDetails)
                    Rebates.Entities.RBTBracketDetails.Remove(dbBracketDetail);
            }

            if (save)
                Rebates.Entities.SaveChanges();
        }

        #region Methods - Private

        private RBTBracketHeader GetBracketHeaderForRebate(int rebateID)
        {
            var dbMasterHeader = GetMasterHeader(rebateID);
            // Single throws if the rebate has no master detail or more than one. The header
            // returned may be null.
            var dbMasterDetail = dbMasterHeader.RBTMasterDetails.Single();

            return dbMasterDetail.RBTBracketHeader;
        }

        private RBTMasterHeader GetMasterHeader(int rebateID)
        {
            var dbRebate = Rebates.Entities.RBTMasterHeaders.Find(rebateID);

            // An unknown rebate ID fails here, so Create and DeleteAllForRebate both stop before
            // doing anything.
            if (dbRebate == null)
                throw new NotFoundException(typeof(Rebate));

            return dbRebate;
        }

        internal override void MapEntityToModel(RBTBracketDetail entity, Bracket model)
        {
            base.MapEntityToModel(entity, model);

            // If any link in the chain is missing, RebateID keeps its current value.
            var rebateID = entity.RBTBracketHeader?.RBTMasterDetail?.RBTMasterHeader?.ID;

            if (rebateID != null)
                model.RebateID = rebateID.Value;
        }

        internal override void MapModelToEntity(Bracket model, RBTBracketDetail entity)
        {
            base.MapModelToEntity(model, entity);

            // The model's RebateID must name an existing rebate, otherwise GetMasterHeader throws.
            var dbBracketHeader = GetBracketHeaderForRebate(model.RebateID);

            entity.RBTBracketHeader = dbBracketHeader;
        }

        private void Validate(Bracket model)
        {
            // Both bounds are exclusive: a Percentage of exactly 1000 or -1000 is rejected, while
            // 999 passes.
            const int MaxPercentageValue = 1000;
            const int MinPercentageValue = -1000;

            // Single throws if the rebate has no bracket header or more than one, and this happens
            // before any message is collected.
            var bracketCalculationType = (BracketCalculationType)(Rebates.Entities.RBTBracketHeaders.Single(bh => bh.RBTMasterDetail.MasterHeaderID == model.RebateID).CalculationTypeID);

            var messages = ValidateModel(model);

            CalculationType calculationType;
            // For example, GrowthOnSales maps to Growth, and every type not listed falls back to
            // Absolute.
            switch (bracketCalculationType)
            {
                case BracketCalculationType.GrowthOnSales:
                case BracketCalculationType.GrowthOnPurchases:
                    calculationType = CalculationType.Growth;
                    break;

                default:
                    calculationType = CalculationType.Absolute;
                    break;
            }

            // Absolute brackets reject equal bounds: From 100 with To 100 adds a message.
            if (calculationType == CalculationType.Absolute)
            {
                // To Amount must be greater than From Amount

                if (model.AmountTo <= model.AmountFrom && model.AmountTo != null && model.AmountFrom != null)
                    messages.Add(new Message(nameof(model.AmountTo), string.Format("MUST_BE_GREATER_THAN:{0}", nameof(model.AmountFrom))));
            }

            // Growth uses a strict less-than, so From 5 with To 5 passes.
            if (calculationType == CalculationType.Growth)
            {
                // Growth To must be greater than Growth From

                if (model.PercentageGrowthTo < model.PercentageGrowthFrom && model.PercentageGrowthTo != null && model.PercentageGrowthFrom != null)
                    messages.Add(new Message(nameof(model.PercentageGrowthTo), string.Format("MUST_BE_GREATER_THAN:{0}", nameof(model.PercentageGrowthFrom))));
            }

            // Percentage must be between MinPercentageValue and MaxPercentageValue

            if (model.Percentage >= MaxPercentageValue || model.Percentage <= MinPercentageValue)
                messages.Add(new Message(nameof(model.Percentage), "PERCENTAGE_MUST_BE_BETWEEN"));

            // All messages go into one report, named with the model's ID.
            if (messages.Any())
                throw new NotValidException(new Report
                {
                    Type = nameof(Bracket),
                    Name = model.ID.ToString(),
                    Messages = messages
                });
        }

        #endregion Methods - Private
    }
}
