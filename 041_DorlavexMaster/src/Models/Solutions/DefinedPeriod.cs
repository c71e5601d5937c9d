/*
 * Holds a template's defined period, where each of four boundaries (current/previous start/end) is
 * either an actual date or an offset. Apply copies the template onto a defined-period entity, maps
 * Type to a period-type ID and fills in missing offset types. The EFDatabase overload creates the
 * entity and attaches it to the database. The ShouldSerialize methods make Newtonsoft.Json write
 * either the date or the offset for each boundary, chosen by its IsOffset flag.
 */
using Newtonsoft.Json;
using Dorlavex.Master.Entities;
using Shared.Extensions;
using System;

namespace Dorlavex.Master.Models.Solutions
{
    public class DefinedPeriod
    {
        public DateTime? CurrentEndActual { get; set; }
        public bool CurrentEndIsOffset { get; set; }
        public int? CurrentEndOffset { get; set; }
        public int? CurrentEndOffsetPeriodTypeID { get; set; }
        public string CurrentEndOffsetType { get; set; }
        public DateTime? CurrentStartActual { get; set; }
        public bool CurrentStartIsOffset { get; set; }
        public int? CurrentStartOffset { get; set; }
        public int? CurrentStartOffsetPeriodTypeID { get; set; }
        public string CurrentStartOffsetType { get; set; }
        /// <summary>
        /// ID is the template's own identifier; the install processor pairs it with the resulting
        /// entity's ID.
        /// </summary>
        public int ID { get; set; }
        public bool IsReversed { get; set; }
        public string Name { get; set; }
        public DateTime? PreviousEndActual { get; set; }
        public bool PreviousEndIsOffset { get; set; }
        public int? PreviousEndOffset { get; set; }
        public int? PreviousEndOffsetPeriodTypeID { get; set; }
        public string PreviousEndOffsetType { get; set; }
        public DateTime? PreviousStartActual { get; set; }
        public bool PreviousStartIsOffset { get; set; }
        public int? PreviousStartOffset { get; set; }
        public int? PreviousStartOffsetPeriodTypeID { get; set; }
        public string PreviousStartOffsetType { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// TypeID takes effect only when Type is "Custom"; the other types map to fixed IDs.
        /// </summary>
        public int TypeID { get; set; }

        /// <summary>
        /// Stays null when Type is not one of the accepted values, because both Apply overloads
        /// return before setting it.
        /// </summary>
        [JsonIgnore]
        internal Dorlavex.Master.Entities.DefinedPeriod ResultantDefinedPeriodEntity { get; private set; }

        #region Updaters

        internal void Apply(Dorlavex.Master.Entities.DefinedPeriod definedPeriodEntity)
        {
            // An unrecognised Type leaves the entity completely unchanged.
            if(!IsTypeValid())
            {
                return;
            }

            // Year maps to -3, Month to -2, Day to -1, and Custom keeps TypeID. For example, Type
            // "Month" with TypeID 17 gives -2, while "Custom" with TypeID 17 gives 17.
            int newTypeID = TypeID;
            switch(Type)
            {
                case "Year":
                    newTypeID = -3;
                    break;

                case "Month":
                    newTypeID = -2;
                    break;

                case "Day":
                    newTypeID = -1;
                    break;

                case "Custom":
                    break;

                default:
                    return;
            }

            // The entity's ID is saved before CopyProperties and put back afterwards, so the
            // entity keeps its own ID whatever the template carries.
            int id = definedPeriodEntity.ID;
            definedPeriodEntity.CopyProperties(this);
            definedPeriodEntity.ID = id;
            // Assigned after the copy so that the mapped type ID is the one that stays.
            definedPeriodEntity.PeriodTypeID = newTypeID;

            // Ensure the 7.0.20 upgrade of defined periods gets applied.
            UpgradePre_7_0_20_DefinedPeriod(definedPeriodEntity);

            this.ResultantDefinedPeriodEntity = definedPeriodEntity;
        }

        /// <summary>
        /// Validity is checked here too, so no empty period entity is added to the database for an
        /// unrecognised Type.
        /// </summary>
        internal void Apply(EFDatabase databaseEntity)
        {
            if(!IsTypeValid())
            {
                return;
            }

            var definedPeriodEntity = new Dorlavex.Master.Entities.DefinedPeriod();

            Apply(definedPeriodEntity);
            databaseEntity.DefinedPeriods.Add(definedPeriodEntity);
            this.ResultantDefinedPeriodEntity = definedPeriodEntity;
        }

        /// <summary>
        /// Each boundary that is an offset but has a blank offset type gets the Standard type and
        /// the period's own type ID. A Month period with CurrentEndIsOffset true and no
        /// CurrentEndOffsetType gets Standard and -2. Boundaries that use actual dates are not
        /// touched.
        /// </summary>
        private static void UpgradePre_7_0_20_DefinedPeriod(Dorlavex.Master.Entities.DefinedPeriod definedPeriodEntity)
        {
            if(definedPeriodEntity.CurrentEndIsOffset && string.IsNullOrWhiteSpace(definedPeriodEntity.CurrentEndOffsetType))
            {
                definedPeriodEntity.CurrentEndOffsetType = Dorlavex.Database.Constants.OffsetType.Standard.ToString();
                definedPeriodEntity.CurrentEndOffsetPeriodTypeID = definedPeriodEntity.PeriodTypeID;
            }

            if(definedPeriodEntity.CurrentStartIsOffset && string.IsNullOrWhiteSpace(definedPeriodEntity.CurrentStartOffsetType))
            {
                definedPeriodEntity.CurrentStartOffsetType = Dorlavex.Database.Constants.OffsetType.Standard.ToString();
                definedPeriodEntity.CurrentStartOffsetPeriodTypeID = definedPeriodEntity.PeriodTypeID;
            }

            if(definedPeriodEntity.PreviousEndIsOffset && string.IsNullOrWhiteSpace(definedPeriodEntity.PreviousEndOffsetType))
            {
                definedPeriodEntity.PreviousEndOffsetType = Dorlavex.Database.Constants.OffsetType.Standard.ToString();
                definedPeriodEntity.PreviousEndOffsetPeriodTypeID = definedPeriodEntity.PeriodTypeID;
            }

            if(definedPeriodEntity.PreviousStartIsOffset && string.IsNullOrWhiteSpace(definedPeriodEntity.PreviousStartOffsetType))
            {
                definedPeriodEntity.PreviousStartOffsetType = Dorlavex.Database.Constants.OffsetType.Standard.ToString();
                definedPeriodEntity.PreviousStartOffsetPeriodTypeID = definedPeriodEntity.PeriodTypeID;
            }
        }

        #endregion Updaters

        private bool IsTypeValid()
        {
            return this.Type.EqualsOneOf(new string[] { "Year", "Month", "Day", "Custom" });
        }

        #region Conditional Serialisation

        /// <summary>
        /// Newtonsoft.Json calls ShouldSerialize methods by naming convention: with
        /// CurrentEndIsOffset true, CurrentEndOffset is written and CurrentEndActual is omitted,
        /// and the reverse when it is false.
        /// </summary>
        public bool ShouldSerializeCurrentEndActual()
        {
            return !CurrentEndIsOffset;
        }

        public bool ShouldSerializeCurrentEndOffset()
        {
            return CurrentEndIsOffset;
        }

        public bool ShouldSerializeCurrentStartActual()
        {
            return !CurrentStartIsOffset;
        }

        public bool ShouldSerializeCurrentStartOffset()
        {
            return CurrentStartIsOffset;
        }

        public bool ShouldSerializePreviousEndActual()
        {
            return !PreviousEndIsOffset;
        }

        public bool ShouldSerializePreviousEndOffset()
        {
            return PreviousEndIsOffset;
        }

        public bool ShouldSerializePreviousStartActual()
        {
            return !PreviousStartIsOffset;
        }

        public bool ShouldSerializePreviousStartOffset()
        {
            return PreviousStartIsOffset;
        }

        #endregion Conditional Serialisation
    }
}
