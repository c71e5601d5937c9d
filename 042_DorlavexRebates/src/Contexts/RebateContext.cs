/*
 * Maps rebate models onto a master header entity that has one master detail and an optional
 * bracket header, maps them back, and runs queries, validation, create, update and cloning against
 * the Entity Framework context reached through Rebates.Entities. Create and Update share one
 * pipeline. Validate gathers every rule breach and throws once. MapModelToEntity copies header and
 * detail fields through the name maps. ConfigureBrackets and SetBracketDetails fill or drop the
 * bracket header, and UpdateBracketPeriodStart sets the yearly start before SaveChanges. The same
 * maps translate sort columns for paged queries and drive MapEntityToModel the other way. Cloning
 * builds a new header from a source model, then copies bracket details, restrictions and groups by
 * ID, so Create must assign the new ID first.
 */
namespace Dorlavex.Rebates.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using Dorlavex.Rebates.Entities;
    using Dorlavex.Rebates.Domain.Entities;
    using Dorlavex.Rebates.Models;
    using Shared;
    using Shared.Exceptions;
    using Shared.Extensions;
    using Shared.Helpers;
    using Shared.Validation;

    /// <summary>
    /// Provides rebate services.
    /// </summary>
    public class RebateContext : EntityContext<Rebate, RBTMasterHeader>
    {
        /// <summary>
        /// Renames model properties to bracket header columns. Keys are matched case-insensitively,
        /// so "isprorata" also maps to ProRata. This map is used when copying in both directions
        /// and when translating sort columns.
        /// </summary>
        private Dictionary<string, string> ModelToRBTBracketHeaderPropertiesMap { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["BracketPeriodStart"] = "YearlyBracketPeriodStart",
            ["IsProRata"] = "ProRata",
            ["IsRetrospective"] = "Retrospective"
        };

        /// <summary>
        /// Renames model properties to master detail columns. PayToCode lands in the detail's
        /// BasedOnLinkField. The header map sends BasedOnCode to a column of the same name on the
        /// header, so the two maps must stay separate.
        /// </summary>
        private Dictionary<string, string> ModelToRBTMasterDetailsPropertiesMap { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["PayToCode"] = "BasedOnLinkField",
            ["ValidFrom"] = "DateFrom",
            ["ValidTo"] = "DateTo"
        };

        /// <summary>
        /// Renames model properties to master header columns. Name is stored as Code, which is the
        /// column Validate checks for uniqueness. ProjectID is stored as SetupID, which every
        /// project filter in this class reads.
        /// </summary>
        private Dictionary<string, string> ModelToRBTMasterHeaderPropertiesMap { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["BasedOnCode"] = "BasedOnLinkField",
            ["IsActive"] = "Active",
            ["Name"] = "Code",
            ["ParentID"] = "AlternateBracketMasterHeaderID",
            ["ProjectID"] = "SetupID"
        };

        internal RebateContext(RebatesContext rebates)
            : base(rebates)
        {
            // These names are skipped whenever the model is copied onto the header, detail or
            // bracket header. This keeps the key, the creation stamp and the posting date from
            // being overwritten by incoming model values.
            ReadOnlyProperties = new List<string>
            {
                nameof(Rebate.ID), nameof(Rebate.Created), nameof(Rebate.CreatedBy), nameof(Rebate.DateLastPosted)
            };
        }

        /// <summary>
        /// Sets validity dates for rebate.
        /// </summary>
        /// <param name="rebate">Rebate whose validity dates need to be set.</param>
        /// <param name="validFrom">Validity start date.</param>
        /// <param name="validTo">Validity end date.</param>
        public static void SetValidDates(Rebate rebate, DateTime validFrom, DateTime? validTo)
        {
            rebate.ValidFrom = validFrom;
            rebate.ValidTo = validTo;
        }

        /// <summary>
        /// Creates a rebate.
        /// </summary>
        /// <param name="model">Model to create rebate from.</param>
        /// <param name="isNew">Flag to indicate the IsNew flag.</param>
        public void Create(Rebate model, bool isNew = false)
        {
            // IsNew is set before Validate and mapping, so the flag is copied onto the entity.
            // Clone passes true here; a plain create passes false.
            model.IsNew = isNew;
            // Validate throws before anything is added to the context, so an invalid model leaves
            // no row behind.
            Validate(model);
            var entity = new RBTMasterHeader();
            MapModelToEntity(model, entity);
            entity.Created = DateTime.UtcNow;
            entity.CreatedBy = Rebates.Master.User.Username;
            entity.LastModified = DateTime.UtcNow;
            entity.LastModifiedBy = Rebates.Master.User.Username;
            // The header and its detail are saved first. ConfigureBrackets then attaches the
            // bracket header to an existing detail, and the second SaveChanges stores the brackets
            // and the period start.
            Rebates.Entities.RBTMasterHeaders.Add(entity);
            Rebates.Entities.SaveChanges();
            ConfigureBrackets(model, entity);
            UpdateBracketPeriodStart(entity);
            Rebates.Entities.SaveChanges();
            // The model gets its ID only after both saves. Clone reads this ID to copy brackets,
            // restrictions and groups onto the new rebate.
            model.ID = entity.ID;
        }

        /// <summary>
        /// Gets all rebates with a project ID.
        /// </summary>
        /// <param name="projectID">The project ID.</param>
        /// <returns>List of rebates.</returns>
        public IEnumerable<Rebate> GetAllForProject(int projectID)
        {
            return CreateModelsFromEntities(Rebates.Entities.RBTMasterHeaders.Where(mh => mh.SetupID == projectID));
        }

        /// <summary>
        /// Gets all the rebates for a project that can be an alternate rebate for rebates in that project.
        /// </summary>
        /// <param name="projectID">The project ID.</param>
        /// <param name="pageRequest">The page request</param>
        /// <returns>List of rebates.</returns>
        public PageResponse<Rebate> GetAllPotentialParentsForProject(int projectID, PageRequest pageRequest)
        {
            // Child rebates are left out because Validate rejects a child as parent. The remaining
            // set is then sorted and paged by the inherited Query.
            var entities = Rebates.Entities.RBTMasterHeaders.Where(mh => mh.SetupID == projectID && (RebateType)mh.Type != RebateType.Child);
            var filtered = Query(out var total, entities, pageRequest);
            return new PageResponse<Rebate>(CreateModelsFromEntities(filtered), total);
        }

        /// <summary>
        /// Gets the rebate by ID.
        /// </summary>
        /// <param name="setupID">ID of the rebate to get.</param>
        /// <returns>The rebate.</returns>
        public Rebate GetByID(int setupID)
        {
            var entity = GetEntityByID(setupID);
            var model = CreateModelFromEntity(entity);
            return model;
        }

        /// <summary>
        /// Gets the rebates for a project, optionally filtered by whether they are parents and whether they are active.
        /// </summary>
        /// <returns>List of rebates.</returns>
        public List<Rebate> GetFiltered(int setupID, bool? isParent = null, bool? isActive = null)
        {
            // Filters are stacked on one query. The parent test in GetParents and GetNonParents
            // only sees headers that survived the active filter. Example: with isActive true and a
            // parent whose only child is inactive, that parent is returned as a non-parent.
            var filteredEntities = Rebates.Entities.RBTMasterHeaders.Where(mh => mh.SetupID == setupID);

            if (isActive != null)
            {
                if ((bool)isActive)
                {
                    filteredEntities = filteredEntities.Where(e => e.Active);
                }
                else
                {
                    filteredEntities = filteredEntities.Where(e => !e.Active);
                }
            }

            if (isParent != null)
            {
                if ((bool)isParent)
                {
                    filteredEntities = GetParents(filteredEntities);
                }
                else
                {
                    filteredEntities = GetNonParents(filteredEntities);
                }
            }

            return CreateModelsFromEntities(filteredEntities).ToList();
        }

        /// <summary>
        /// Gets a page of rebates matching the given filters.
        /// </summary>
        /// <param name="projectID">Id for the project.</param>
        /// <param name="request">The page request.</param>
        /// <param name="view">The active state to filter by.</param>
        /// <param name="groupID">Id of the group to filter by, or 0 for all groups.</param>
        /// <param name="type">The parent type to filter by.</param>
        /// <param name="search">Text to search the code and description for.</param>
        /// <param name="parentID">Id of the parent rebate to filter by.</param>
        /// <returns>Rebates.</returns>
        public PageResponse<Rebate> GetFiltered(int? projectID, PageRequest request, ActiveView view, int groupID, string type, string search, int? parentID)
        {
            // Model property names from the client are turned into entity paths before Query sorts
            // on them. For example, "ValidFrom" becomes "RBTMasterDetail.DateFrom".
            request.SortColumn = MapSortColumn(request.SortColumn);
            // The detail, its bracket header with details and basis, the pay-to mapping and the
            // calculation mapping are loaded eagerly. MapEntityToModel reads all of them for each
            // returned rebate.
            var filteredEntities = Rebates.Entities.RBTMasterHeaders
                .Include($"{nameof(RBTMasterHeader.RBTMasterDetails)}.{nameof(RBTMasterDetail.RBTBracketHeader)}.{nameof(RBTBracketHeader.RBTBracketDetails)}")
                .Include($"{nameof(RBTMasterHeader.RBTMasterDetails)}.{nameof(RBTMasterDetail.BasedOn)}")
                .Include($"{nameof(RBTMasterHeader.RBTMasterDetails)}.{nameof(RBTMasterDetail.RBTBracketHeader)}.{nameof(RBTBracketHeader.BracketBasis)}")
                .Include(nameof(RBTMasterHeader.CalculationBasedOn)).AsQueryable();

            if (projectID != null)
            {
                filteredEntities = filteredEntities.Where(mh => mh.SetupID == projectID);
            }

            // Any view other than Active or Inactive adds no filter, so both states are returned.
            switch (view)
            {
                case ActiveView.Active:
                    filteredEntities = filteredEntities.Where(e => e.Active);
                    break;
                case ActiveView.Inactive:
                    filteredEntities = filteredEntities.Where(fe => !fe.Active);
                    break;
            }

            // An unrecognised type string falls through with no filter, the same as "All". Parent
            // status is judged only within the already filtered set.
            switch (type)
            {
                case "NonParents":
                    filteredEntities = GetNonParents(filteredEntities);
                    break;
                case "Parents":
                    filteredEntities = GetParents(filteredEntities);
                    break;
                case "All":
                    break;
            }

            if (groupID != 0)
            {
                filteredEntities = filteredEntities.Where(fe => fe.RBTGroups.Any(group => group.ID == groupID));
            }

            // A null search skips this filter. An empty string passes it, because Contains("") is
            // true for every code and description. Both sides are lowered for a case-insensitive
            // match.
            if (search != null)
            {
                filteredEntities = filteredEntities.Where(e => e.Code.ToLower().Contains(search.ToLower()) || e.Description.ToLower().Contains(search.ToLower()));
            }

            if (parentID != null)
            {
                filteredEntities = filteredEntities.Where(e => e.Parent != null && e.Parent.ID == parentID);
            }

            // Query pages and sorts the filtered set and returns the full match count through
            // total, which the response carries alongside the page.
            var filtered = Query(out var total, filteredEntities, request);
            return new PageResponse<Rebate>(CreateModelsFromEntities(filtered), total);
        }

        /// <summary>
        /// Gets whether a rebate has children.
        /// </summary>
        /// <param name="rebateID">Id for the rebate.</param>
        /// <returns>True if the rebate has children, else false.</returns>
        public bool GetRebateHasChildren(int rebateID)
        {
            // This checks every header in every project, not only the rebate's own project.
            var rebateHasChildren = Rebates.Entities.RBTMasterHeaders.Any(mh => mh.Parent != null && mh.Parent.ID == rebateID);

            return rebateHasChildren;
        }

        /// <summary>
        /// Gets a dictionary mapping rebate Ids to whether they are parent rebates.
        /// </summary>
        /// <param name="projectID">Id for the project.</param>
        /// <returns>A dictionary mapping rebate Ids to boolean values.</returns>
        public Dictionary<int, bool> GetRebateIDToIsParentForProject(int projectID)
        {
            var project = Rebates.Entities.RBTSetups.Find(projectID);
            var rebates = project.RBTMasterHeaders.ToList();
            // This collects each header's parent ID, with null for headers without a parent.
            // Because the list holds nullable values, null entries never match a real ID.
            var parentIDs = rebates.Select(r => r.Parent == null ? (int?)null : r.Parent.ID).Distinct();
            // Example: header 5 has no parent and header 7 has parent 5. The result is 5 mapped to
            // true and 7 mapped to false.
            return rebates.ToDictionary(r => r.ID, r => parentIDs.Contains(r.ID));
        }

        /// <summary>
        /// Gets whether a rebate has any posted transactions.
        /// </summary>
        /// <param name="rebateID">Id for the rebate.</param>
        /// <returns>True if the rebate has posted transactions, else false.</returns>
        public bool RebateHasPostedTransactions(int rebateID)
        {
            var rebateHasPostedTransactions = Rebates.Entities.RBTPostedTransactions.Any(pt => pt.MasterID == rebateID);

            return rebateHasPostedTransactions;
        }

        /// <summary>
        /// Gets whether a rebate has any unposted transactions.
        /// </summary>
        /// <param name="rebateID">Id for the rebate.</param>
        /// <returns>True if the rebate has unposted transactions, else false.</returns>
        public bool RebateHasUnpostedTransactions(int rebateID)
        {
            var rebateHasUnpostedTransactions = Rebates.Entities.RBTUnpostedTransactions.Any(ut => ut.MasterID == rebateID);

            return rebateHasUnpostedTransactions;
        }

        /// <summary>
        /// Sets the valid dates for a cloned rebate.
        /// </summary>
        /// <param name="rebate">The rebate that needs valid dates set.</param>
        /// <param name="clonedProjectParameters">The ClonedProjectParameters.</param>
        public void SetValidDatesForClonedRebate(Rebate rebate, ClonedProjectParameters clonedProjectParameters)
        {
            DateTime validFrom;
            DateTime? validTo;
            // A zero increment means fixed dates. If the parameters give a start, both of their
            // dates replace the rebate's, so a null ValidTo in the parameters leaves the clone
            // open-ended. Without a start, the rebate keeps its own dates.
            if (clonedProjectParameters.IncrementMonths == 0)
            {
                if (clonedProjectParameters.ValidFrom.HasValue)
                {
                    validFrom = clonedProjectParameters.ValidFrom.Value;
                    validTo = clonedProjectParameters.ValidTo;
                }
                else
                {
                    validFrom = rebate.ValidFrom;
                    validTo = rebate.ValidTo;
                }
            }
            else
            {
                // Both dates shift by the same number of months, and a null end stays null.
                // AddMonths clamps the day: day 31 shifted into a 30-day month becomes day 30, and
                // month 11 plus 3 becomes month 2 of the next year.
                validFrom = rebate.ValidFrom.AddMonths(clonedProjectParameters.IncrementMonths);
                validTo = rebate.ValidTo?.AddMonths(clonedProjectParameters.IncrementMonths);
            }

            SetValidDates(rebate, validFrom, validTo);
        }

        /// <summary>
        /// Updates a rebate.
        /// </summary>
        /// <param name="model">Model to save rebate from.</param>
        public void Update(Rebate model)
        {
            model.IsNew = false;
            var entity = GetEntityByID(model.ID);
            // Created and CreatedBy are taken from the stored entity. The name list in
            // ReadOnlyProperties also stops them from being copied back. Created must already have
            // a value, or .Value throws.
            model.Created = entity.Created.Value;
            model.CreatedBy = entity.CreatedBy;
            model.LastModified = DateTime.UtcNow;
            model.LastModifiedBy = Rebates.Master.User.Username;
            // The project always comes from the stored entity, so an update cannot move a rebate
            // to another project. Validate then checks name uniqueness within that project.
            model.ProjectID = entity.SetupID;
            Validate(model);
            MapModelToEntity(model, entity);
            // Brackets are rebuilt from the model on every update. A rebate changed to a child
            // loses its bracket header here.
            ConfigureBrackets(model, entity);
            UpdateBracketPeriodStart(entity);
            Rebates.Entities.SaveChanges();
        }

        private static byte GetBracketPeriodStart(RBTMasterHeader entity)
        {
            // The month of the detail's start date, from 1 to 12, becomes the yearly bracket
            // period start. For example, a rebate valid from a day in month 4 gets period start 4.
            return (byte)entity.RBTMasterDetail.DateFrom.Month;
        }

        private static IQueryable<int> GetParentIDs(IQueryable<RBTMasterHeader> filteredEntities)
        {
            // This returns the parent IDs of headers in the given set. EF composes it as a
            // subquery, so nothing runs until the outer query does.
            return filteredEntities.Where(e => e.Parent != null).Select(e => e.Parent.ID);
        }

        private static void UpdateBracketPeriodStart(RBTMasterHeader entity)
        {
            // Child rebates have no bracket header after ConfigureBrackets, so this is skipped for
            // them. Because it runs after ConfigureBrackets in both Create and Update, it
            // overwrites any BracketPeriodStart copied from the model.
            if (entity.RBTMasterDetail != null && entity.RBTMasterDetail.RBTBracketHeader != null)
            {
                entity.RBTMasterDetail.RBTBracketHeader.YearlyBracketPeriodStart = GetBracketPeriodStart(entity);
            }
        }

        private void CloneBracketDetails(int sourceRebateID, int targetRebateID)
        {
            var sourceBracket = Rebates.Entities.RBTMasterHeaders.Find(sourceRebateID)?.RBTMasterDetail?.RBTBracketHeader;
            var targetBracket = Rebates.Entities.RBTMasterHeaders.Find(targetRebateID)?.RBTMasterDetail?.RBTBracketHeader;

            // If either side has no bracket header, as with a child rebate, no bracket details are
            // copied.
            if (sourceBracket == null || targetBracket == null)
            {
                return;
            }

            foreach (var bracketDetail in sourceBracket.RBTBracketDetails)
            {
                var newBracketDetail = new RBTBracketDetail();
                // All fields are copied except the key and the owning detail ID. The new row then
                // points at the target's detail and bracket header instead of the source's.
                newBracketDetail.CopyProperties(bracketDetail, readOnlyProperties: new[] { nameof(RBTBracketDetail.ID), nameof(RBTBracketDetail.MasterDetailID) });
                newBracketDetail.MasterDetailID = targetBracket.RBTMasterDetail.ID;
                newBracketDetail.RBTBracketHeader = targetBracket;
                targetBracket.RBTBracketDetails.Add(newBracketDetail);
            }

            Rebates.Entities.SaveChanges();
        }

        private IQueryable<RBTMasterHeader> GetNonParents(IQueryable<RBTMasterHeader> filteredEntities)
        {
            var parentIDs = GetParentIDs(filteredEntities);
            // Keeps headers that no other header in the same filtered set names as its parent.
            return filteredEntities.Where(x => !parentIDs.Contains(x.ID)).AsQueryable();
        }

        private IQueryable<RBTMasterHeader> GetParents(IQueryable<RBTMasterHeader> filteredEntities)
        {
            var parentIDs = GetParentIDs(filteredEntities);
            // Keeps headers that at least one header in the same filtered set names as its parent.
            return filteredEntities.Where(x => parentIDs.Contains(x.ID)).AsQueryable();
        }

        private string MapSortColumn(string sortColumn)
        {
            // A blank sort column is passed through unchanged, and the inherited Query decides
            // what that means.
            if (string.IsNullOrWhiteSpace(sortColumn))
            {
                return sortColumn;
            }

            // Maps are checked in order: header, then detail, then bracket header. No key appears
            // in more than one map, so the order only matters if keys are added later.
            if (ModelToRBTMasterHeaderPropertiesMap.ContainsKey(sortColumn))
            {
                return ModelToRBTMasterHeaderPropertiesMap[sortColumn];
            }

            if (ModelToRBTMasterDetailsPropertiesMap.ContainsKey(sortColumn))
            {
                // Detail columns are reached through the header's RBTMasterDetail navigation. For
                // example, "PayToCode" becomes "RBTMasterDetail.BasedOnLinkField".
                return $"{nameof(RBTMasterHeader.RBTMasterDetail)}.{ModelToRBTMasterDetailsPropertiesMap[sortColumn]}";
            }

            if (ModelToRBTBracketHeaderPropertiesMap.ContainsKey(sortColumn))
            {
                // Bracket columns need a two-step path. For example, "IsProRata" becomes
                // "RBTMasterDetail.RBTBracketHeader.ProRata".
                return $"{nameof(RBTMasterHeader.RBTMasterDetail)}.{nameof(RBTMasterDetail.RBTBracketHeader)}.{ModelToRBTBracketHeaderPropertiesMap[sortColumn]}";
            }

            return sortColumn;
        }

        internal override void MapEntityToModel(RBTMasterHeader entity, Rebate model)
        {
            // Header fields are copied first with the header map passed through Reverse, since the
            // copy here runs from entity to model.
            model.CopyProperties(
                entity,
                modelToEntityPropertiesMap: ModelToRBTMasterHeaderPropertiesMap.Reverse());

            model.BasedOnDimension = entity.CalculationBasedOn?.MappedToName;
            model.PaymentFrequency = entity.PaymentFrequency == null ? (RebatePaymentFrequencyType?)null : (RebatePaymentFrequencyType)entity.PaymentFrequency;
            model.Type = (RebateType)entity.Type;
            model.IsNew = entity.IsNew.GetValueOrDefault();
            // Groups come from the group context by the header's ID, not from the header's own
            // navigation.
            model.Groups = Rebates.Group.GetAllForRule(entity.ID).ToList();

            // At the moment there we should have only one MasterDetail here
            var masterDetail = entity.RBTMasterDetails.Single();

            // The detail's ID is read-only here, so it cannot overwrite the rebate ID already
            // copied from the header.
            model.CopyProperties(
                masterDetail,
                readOnlyProperties: new[] { nameof(Rebate.ID) },
                modelToEntityPropertiesMap: ModelToRBTMasterDetailsPropertiesMap.Reverse());

            model.PayToDimension = masterDetail.BasedOn?.MappedToName;

            // Child rebates stop here without a bracket header, so all bracket fields keep their
            // default values on the model.
            if (masterDetail.RBTBracketHeader == null)
            {
                return;
            }

            var bracketHeader = masterDetail.RBTBracketHeader;
            model.CopyProperties(
                bracketHeader,
                readOnlyProperties: new[] { nameof(Rebate.ID) },
                modelToEntityPropertiesMap: ModelToRBTBracketHeaderPropertiesMap.Reverse());
            model.BracketBasis = bracketHeader.BracketBasis?.MappedToName;
            model.BracketPeriod = (CumulativePeriodType)bracketHeader.BracketPeriodID;
            model.CalculationMethod = (BracketCalculationMethod)bracketHeader.CalculationMethodID;
            model.RetrospectiveThreshold = bracketHeader.RetrospectiveThreshold;

            RetrospectiveType retrospectiveType;
            // The stored text is parsed back into the enum. A null or unrecognised value leaves
            // the model's RetrospectiveType unchanged.
            if (Enum.TryParse(bracketHeader.RetrospectiveType, out retrospectiveType))
            {
                model.RetrospectiveType = retrospectiveType;
            }

            // These branches undo the codes written by SetBracketDetails. Code 3 reads back as
            // growth on transaction start and end, 2 as growth on validation date, and 1 as growth
            // on a custom period. Any other code is read as absolute.
            if (bracketHeader.CalculationTypeID == 3)
            {
                model.CalculationType = CalculationType.Growth;
                model.PreviousYearBasedOn = PreviousPeriodType.TransactionStartEnd;
            }
            else if (bracketHeader.CalculationTypeID == 2)
            {
                model.CalculationType = CalculationType.Growth;
                model.PreviousYearBasedOn = PreviousPeriodType.ValidationDate;
            }
            else if (bracketHeader.CalculationTypeID == 1)
            {
                model.CalculationType = CalculationType.Growth;
                model.PreviousYearBasedOn = PreviousPeriodType.Custom;
            }
            else
            {
                model.CalculationType = CalculationType.Absolute;
                model.PreviousYearBasedOn = PreviousPeriodType.ValidationDate;
            }
        }

        internal override void MapModelToEntity(Rebate model, RBTMasterHeader entity)
        {
            // The project is looked up for its DatabaseId, which every mapping lookup below needs.
            var setup = Rebates.Entities.RBTSetups.Find(model.ProjectID);
            entity.CopyProperties(
                model,
                readOnlyProperties: ReadOnlyProperties,
                modelToEntityPropertiesMap: ModelToRBTMasterHeaderPropertiesMap);

            // The calculation dimension mapping is always set, creating one through
            // GetOrCreateMapping if none matches, whether or not BasedOnDimension has a value.
            entity.CalculationBasedOn = Rebates.MappingHelper.GetOrCreateMapping(setup.DatabaseId, model.BasedOnDimension, "BRANCH");
            entity.PaymentFrequency = (byte?)model.PaymentFrequency;
            entity.Type = (int)model.Type;
            // A new header has no detail yet. Adding one here keeps the Single calls in this
            // method and in ConfigureBrackets from throwing.
            if (entity.RBTMasterDetails.Count == 0)
            {
                entity.RBTMasterDetails.Add(new RBTMasterDetail());
            }

            // At the moment there we should have only one MasterDetail here
            var detail = entity.RBTMasterDetails.Single();

            detail.CopyProperties(
                model,
                readOnlyProperties: ReadOnlyProperties,
                modelToEntityPropertiesMap: ModelToRBTMasterDetailsPropertiesMap);

            // With a pay-to dimension, the detail links to that mapping. Without one, the mapping
            // is cleared by both navigation and foreign key, and the pay-to code is kept as plain
            // link text.
            if (!string.IsNullOrEmpty(model.PayToDimension))
            {
                detail.BasedOn = Rebates.MappingHelper.GetOrCreateMapping(setup.DatabaseId, model.PayToDimension, "BRANCH");
            }
            else
            {
                detail.BasedOn = null;
                detail.BasedOnID = null;
                detail.BasedOnLinkField = model.PayToCode;
            }
        }

        private void Validate(Rebate model)
        {
            // Every rule below adds to one message list, so a single NotValidException reports all
            // breaches together.
            var messages = ValidateModel(model);
            // The name must be unique among the project's other headers. The rebate's own row is
            // excluded, so updating without renaming passes.
            bool nameExistsInProject = Rebates.Entities.RBTMasterHeaders
                .Where(mh => mh.SetupID == model.ProjectID)
                .Where(mh => mh.ID != model.ID)
                .Select(mh => mh.Code)
                .Contains(model.Name);
            if (nameExistsInProject)
            {
                messages.Add(new Message(nameof(Rebate.Name), "NOT_UNIQUE"));
            }

            // A seasonal calendar is only accepted on pro-rata rebates. The message is recorded
            // against the Name field.
            if (!model.IsProRata)
            {
                if (model.SeasonalCalendarID != null)
                {
                    messages.Add(new Message(nameof(Rebate.Name), "INVALID_MODEL"));
                }
            }

            // A pay-to dimension without a pay-to code is rejected. A code without a dimension is
            // allowed and stored as link text.
            if (!string.IsNullOrEmpty(model.PayToDimension) && string.IsNullOrEmpty(model.PayToCode))
            {
                messages.Add(new Message(nameof(Rebate.PayToCode), "ENTITY_REQUIRED_WHEN_DIMENSION_SET"));
            }

            if (model.Type == RebateType.Child)
            {
                // A child needs an existing parent, which FindEntityByID reports as null when
                // missing. The parent must not itself be a child, so parent chains stay one level
                // deep.
                var parent = FindEntityByID(model.ParentID);
                if (parent == null)
                {
                    messages.Add(new Message(nameof(Rebate.ParentID), "PARENT_REBATE_NOT_FOUND"));
                }
                else if (parent.Type == (int)RebateType.Child)
                {
                    messages.Add(new Message(nameof(Rebate.ParentID), "A_CHILD_REBATE_CANNOT_BE_A_PARENT"));
                }
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report { Type = "Rebate", Name = model.ID.ToString(), Messages = messages });
            }
        }

        /// <summary>
        /// Clones a rebate and its included brackets, groups and restrictions
        /// </summary>
        /// <param name="id">The id of the rebate to clone</param>
        /// <param name="clonedProjectID">The project id to clone to</param>
        /// <returns>The new cloned rebate</returns>
        public Rebate Clone(int id, int? clonedProjectID = null)
        {
            // The source is loaded before the transaction opens, so a missing ID fails before
            // anything is written.
            var entity = GetEntityByID(id);

            using (var transaction = Rebates.Entities.Database.BeginTransaction())
            {
                try
                {
                    var model = CreateModelFromEntity(entity);
                    // A cross-project clone keeps its name, and Validate then requires that name
                    // to be free in the target project. A same-project clone gets a new name from
                    // GetUniqueRebateName.
                    if (clonedProjectID.HasValue)
                    {
                        model.ProjectID = clonedProjectID.Value;
                    }
                    else
                    {
                        model.Name = GetUniqueRebateName(model.Name);
                    }

                    // Create assigns model.ID, which the three copy steps below need as their
                    // target. Each step saves on its own, all inside this transaction.
                    Create(model, true);
                    CloneBracketDetails(id, model.ID);
                    CloneRestrictions(id, model.ID);
                    CloneGroups(id, model.ID);

                    transaction.Commit();
                    // A clone within the same project is mapped back from the newly created
                    // entity, so the returned model carries the clone's stored values. Cross-project
                    // clones keep the new values, which CloneAllForProject relies on.
                    if (!clonedProjectID.HasValue)
                    {
                        MapEntityToModel(GetEntityByID(model.ID), model);
                    }

                    return model;
                }
                catch (Exception)
                {
                    // Any failure rolls back everything, including the created header. One such
                    // failure is CloneGroups finding no group of the same description in the
                    // target project. The exception is then rethrown to the caller.
                    transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Clones all rebates for one project to another.
        /// </summary>
        /// <param name="sourceProjectID">The Id of the source project.</param>
        /// <param name="clonedProjectParameters">The target project and how to set the valid dates of the cloned rebates.</param>
        public void CloneAllForProject(int sourceProjectID, ClonedProjectParameters clonedProjectParameters)
        {
            var entities = GetAllForProject(sourceProjectID);

            // Top-level rebates are cloned first, then each one's children. A child's clone is
            // created while still pointing at the source parent, which passes Validate, and is
            // then re-pointed at the cloned parent.
            foreach (var parentRebate in entities.Where(r => !r.ParentID.HasValue))
            {
                var childRebates = entities.Where(r => r.ParentID == parentRebate.ID);
                var clonedParentRebate = Clone(parentRebate.ID, clonedProjectParameters.ID);
                SetValidDatesForClonedRebate(clonedParentRebate, clonedProjectParameters);
                // Update saves the shifted dates and runs Validate again. For children, it also
                // saves the new ParentID.
                Update(clonedParentRebate);
                foreach (var childRebate in childRebates)
                {
                    var clonedChildRebate = Clone(childRebate.ID, clonedProjectParameters.ID);
                    clonedChildRebate.ParentID = clonedParentRebate.ID;
                    SetValidDatesForClonedRebate(clonedChildRebate, clonedProjectParameters);
                    Update(clonedChildRebate);
                }
            }
        }

        /// <summary>
        /// Clones rebate groups to a target rebate
        /// </summary>
        /// <param name="sourceRebateID">The source rebate</param>
        /// <param name="targetRebateID">The target rebate</param>
        public void CloneGroups(int sourceRebateID, int targetRebateID)
        {
            var sourceRebate = Rebates.Entities.RBTMasterHeaders.Find(sourceRebateID);
            var targetRebate = Rebates.Entities.RBTMasterHeaders.Find(targetRebateID);
            // Groups are matched by description within the target rebate's project. This lets the
            // same method serve clones into the same project and into another one.
            var targetGroups = Rebates.Entities.RBTSetups.Find(targetRebate.SetupID).RBTGroups.ToList();

            foreach (var sourceGroup in sourceRebate.RBTGroups)
            {
                // First throws if the target project has no group with this description, which
                // makes Clone roll back.
                var targetGroup = targetGroups.First(group => group.Description == sourceGroup.Description);
                targetRebate.RBTGroups.Add(targetGroup);
            }

            Rebates.Entities.SaveChanges();
        }

        /// <summary>
        /// Clones rebate restrictions to a target rebate
        /// </summary>
        /// <param name="sourceRebateID">The source rebate</param>
        /// <param name="targetRebateID">The target rebate</param>
        public void CloneRestrictions(int sourceRebateID, int targetRebateID)
        {
            var sourceRebate = Rebates.Entities.RBTMasterHeaders.Find(sourceRebateID);
            var targetRebate = Rebates.Entities.RBTMasterHeaders.Find(targetRebateID);
            var mappings = Rebates.Entities.RBTMappings;

            // New include and exclude rows copy the link text and reuse the same mapping row,
            // looked up by ID. A mapping ID with no matching row leaves RestrictBasedOn null.
            foreach (var includedRestriction in sourceRebate.RBTMasterRestrictIncludes)
            {
                var restriction = new RBTMasterRestrictInclude
                {
                    RestrictLinkField = includedRestriction.RestrictLinkField,
                    RestrictBasedOn = mappings.FirstOrDefault(m => m.ID == includedRestriction.RestrictBasedOnID)
                };

                targetRebate.RBTMasterRestrictIncludes.Add(restriction);
            }

            foreach (var excludedRestriction in sourceRebate.RBTMasterRestrictExcludes)
            {
                var restriction = new RBTMasterRestrictExclude
                {
                    RestrictLinkField = excludedRestriction.RestrictLinkField,
                    RestrictBasedOn = mappings.FirstOrDefault(m => m.ID == excludedRestriction.RestrictBasedOnID)
                };

                targetRebate.RBTMasterRestrictExcludes.Add(restriction);
            }

            Rebates.Entities.SaveChanges();
        }

        private void ConfigureBrackets(Rebate model, RBTMasterHeader entity)
        {
            var masterDetail = entity.RBTMasterDetails.Single();
            // Child rebates carry no bracket header. Clearing it here keeps brackets only on
            // parents and stand-alone rebates.
            if (model.Type == RebateType.Child)
            {
                masterDetail.RBTBracketHeader = null;
                return;
            }

            if (masterDetail.RBTBracketHeader == null)
            {
                masterDetail.RBTBracketHeader = new RBTBracketHeader();
            }

            var bracketHeader = masterDetail.RBTBracketHeader;
            // The incoming RetrospectiveType is replaced from IsRetrospective before the copy.
            // SetBracketDetails then stores it as text, so only Full or None is ever written here.
            model.RetrospectiveType = model.IsRetrospective ? RetrospectiveType.Full : RetrospectiveType.None;
            bracketHeader.CopyProperties(
                model,
                readOnlyProperties: ReadOnlyProperties,
                modelToEntityPropertiesMap: ModelToRBTBracketHeaderPropertiesMap);
            SetBracketDetails(model, bracketHeader);
        }

        /// <summary>
        /// Generates a unique rebate name based on the given name
        /// </summary>
        private string GetUniqueRebateName(string rebateName)
        {
            // Names from every project are passed in, so a same-project clone's name is unique
            // across all projects, not only its own.
            var allRebateNames = Rebates.Entities.RBTMasterHeaders.Select(mh => mh.Code);
            return Domain.Utilities.CreateUniqueName(rebateName, allRebateNames);
        }

        private void SetBracketDetails(Rebate model, RBTBracketHeader bracketHeader)
        {
            var project = Rebates.Entities.RBTSetups.Find(model.ProjectID);
            var databaseID = project.DatabaseId;
            // Growth rebates get type code 2 for validation-date comparison, 3 for transaction
            // start and end, or 1 for a custom reference period. MapEntityToModel reads these
            // codes back the same way.
            if (model.CalculationType != CalculationType.Absolute)
            {
                if (model.PreviousYearBasedOn == PreviousPeriodType.ValidationDate)
                {
                    bracketHeader.CalculationTypeID = 2;

                    // These 2 values are not relevant to tempate rebates, so we'll make sure they null.
                    bracketHeader.ReferencePeriodStartMonth = null;
                    bracketHeader.ReferencePeriodEndMonth = null;
                }
                else if (model.PreviousYearBasedOn == PreviousPeriodType.TransactionStartEnd)
                {
                    bracketHeader.CalculationTypeID = 3;

                    // These 2 values are not relevant to tempate rebates, so we'll make sure they null.
                    bracketHeader.ReferencePeriodStartMonth = null;
                    bracketHeader.ReferencePeriodEndMonth = null;
                }
                else
                {
                    // The custom period needs both reference months. If either is null, .Value
                    // throws before anything is written.
                    var endMonth = model.ReferencePeriodEndMonth.Value.Month;
                    var startMonth = model.ReferencePeriodStartMonth.Value.Month;
                    var endYear = model.ReferencePeriodEndMonth.Value.Year;
                    var startYear = model.ReferencePeriodStartMonth.Value.Year;

                    bracketHeader.CalculationTypeID = 1;
                    // The start is set to the first of its month and the end to the last second of
                    // its month. For example, an end in month 3 becomes the first of month 4, less
                    // one second.
                    bracketHeader.ReferencePeriodStartMonth = new DateTime(startYear, startMonth, 1);
                    bracketHeader.ReferencePeriodEndMonth = new DateTime(endYear, endMonth, 1).AddMonths(1).AddSeconds(-1);
                }
            }
            else
            {
                // Absolute rebates store the enum's own numeric value as the code.
                bracketHeader.CalculationTypeID = (byte)model.CalculationType;
            }

            // A blank bracket basis clears the mapping. Otherwise the mapping is found or created
            // with the "SCALAR" argument.
            bracketHeader.BracketBasis = string.IsNullOrWhiteSpace(model.BracketBasis) ? null
                    : Rebates.MappingHelper.GetOrCreateMapping(databaseID, model.BracketBasis, "SCALAR");

            // Growth rebates always use a yearly bracket period, whatever the model asks for. Only
            // absolute rebates keep the chosen period.
            bracketHeader.BracketPeriodID = (byte)(model.CalculationType == CalculationType.Growth
                    ? CumulativePeriodType.Year
                    : model.BracketPeriod);
            bracketHeader.CalculationMethodID = (byte)model.CalculationMethod;
            bracketHeader.RetrospectiveType = model.RetrospectiveType?.ToString();
        }
    }
}
