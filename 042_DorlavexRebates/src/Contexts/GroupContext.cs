using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Rebates.Contexts
{
    /// <summary>
    /// Reads and writes the groups of a project; a rebate belongs to any number of its project's
    /// groups.
    /// </summary>
    public class GroupContext : EntityContext<Group, RBTGroup>
    {
        internal GroupContext(RebatesContext rebates) : base(rebates)
        {
        }

        public void Create(Group model)
        {
            Validate(model);

            var entity = new RBTGroup();
            MapModelToEntity(model, entity);
            Rebates.Entities.RBTGroups.Add(entity);
            Rebates.Entities.SaveChanges();
            // The ID is only known after the save assigns it.
            model.ID = entity.ID;
        }

        public void Update(Group model)
        {
            Validate(model);

            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            Rebates.Entities.SaveChanges();
        }

        /// <summary>
        /// The group is taken off every rebate in it before it is removed.
        /// </summary>
        public void Delete(int groupID)
        {
            var entity = GetEntityByID(groupID);
            entity.RBTMasterHeaders.Clear();
            Rebates.Entities.RBTGroups.Remove(entity);
            Rebates.Entities.SaveChanges();
        }

        public Group GetByID(int groupID)
        {
            return CreateModelFromEntity(GetEntityByID(groupID));
        }

        public IEnumerable<Group> GetAllForRule(int ruleID)
        {
            var entities = Rebates.Entities.RBTGroups.Where(g => g.RBTMasterHeaders.Any(h => h.ID == ruleID));
            return CreateModelsFromEntities(entities);
        }

        /// <summary>
        /// Copies every group of the source project to the target project under the same
        /// description; cloned rebates find their groups in the target by that description.
        /// </summary>
        public void CloneAllForProject(int sourceProjectID, int targetProjectID)
        {
            var sourceGroups = Rebates.Entities.RBTGroups.Where(g => g.SetupID == sourceProjectID).ToList();
            foreach (var sourceGroup in sourceGroups)
            {
                Rebates.Entities.RBTGroups.Add(new RBTGroup
                {
                    Description = sourceGroup.Description,
                    SetupID = targetProjectID
                });
            }

            Rebates.Entities.SaveChanges();
        }

        private static void Validate(Group model)
        {
            var messages = ValidateModel(model);

            if (!messages.Any())
            {
                return;
            }

            throw new NotValidException(new Report
            {
                Type = "Group",
                Name = model.Description,
                Messages = messages
            });
        }
    }
}
