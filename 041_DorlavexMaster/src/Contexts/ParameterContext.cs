/*
 * Manages the parameters of a custom action, keeping a per-action Sequence order that the create,
 * delete, promote and demote methods maintain. Every public method first requires a privileged
 * user. Writes go through Validate, which collects attribute, solution-lock, name-uniqueness and
 * type errors and throws them together. Parameters whose custom action belongs to a solution
 * cannot be deleted or reordered. Updates go through a separate command handler that is given this
 * class's Validate. Reads return UserFacingParameter objects, while the internal methods return
 * plain Parameter objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts.CustomActionsParameters;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.CQS;
using Shared.EF.Context;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Master.Contexts
{
    public class ParameterContext: MasterEntityContext<Parameter, EFParameter>, IParameterContext
    {
        public ParameterContext(MasterContext master, IAuthorisationRequestor authorisationRequestor) : base(master, master.MasterEntities, authorisationRequestor)
        {
            // Wraps the update handler in a unit-of-work decorator over the master entities, and
            // passes Validate as a delegate so updates are checked by the same rules as Create.
            UpdateParameter = new CommandUnitOfWorkDecorator<
                IParameterUpdateCommand,
                IMasterEntities>(
                master.MasterEntities,
                new ParameterUpdateHandler(master.MasterEntities.EFParameters, master.AuthorisationRequestor, Validate));
        }
        
        public ICommandHandler<IParameterUpdateCommand> UpdateParameter { get; }
        
        public void Create(Parameter model, bool bypassSolutionLock = false)
        {
            AuthorisationUser.AuthorisePrivilegedUser();

            // bypassSolutionLock skips only the solution-lock check; the other checks still run.
            Validate(model, bypassSolutionLock);

            // Any Sequence the caller supplied is replaced, so a new parameter always goes to the
            // end, e.g. existing sequences 1,2,3 give it 4.
            model.Sequence = GetNextSequenceValueForCustomAction(model.CustomActionID);
            var entity = new EFParameter();
            MapModelToEntity(model, entity);
            
            Master.MasterEntities.EFParameters.Add(entity);
            Master.MasterEntities.SaveChanges();

            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            AuthorisationUser.AuthorisePrivilegedUser();

            var entity = GetEntityByID(id);
            // The custom action is taken before removal so its parameter list can be renumbered
            // afterwards.
            var customAction = entity.CustomAction;

            ValidateNotFromSolutionCustomAction(id, customAction);
            
            Master.MasterEntities.EFParameters.Remove(entity);

            // Renumbers the action's parameters consecutively from 1, keeping their current order,
            // e.g. remaining sequences 1,3,4 become 1,2,3.
            var sequenceCount = 1;
            foreach (var parameter in customAction.Parameters.OrderBy(p => p.Sequence).ToList())
            {
                parameter.Sequence = sequenceCount++;
            }
            
            Master.MasterEntities.SaveChanges();
        }

        public PageResponse<Parameter> GetAllForCustomAction(PageRequest request, int customActionID)
        {
            AuthorisationUser.AuthorisePrivilegedUser();

            // Ordering by Sequence before paging keeps each page in the action's parameter order.
            var entities = EntityDBSet
                .Where(p => p.CustomActionID == customActionID)
                .OrderBy(p => p.Sequence);

            var (filteredList, totalCount) = EntityQueryFactory.GetEntityPageQueryWithTotalCount(entities, request);
        
            var models = CreateModelsFromEntities(filteredList);
            
            return new PageResponse<Parameter>(models, totalCount);
        }

        public Parameter GetByName(int customActionId, string name)
        {
            AuthorisationUser.AuthorisePrivilegedUser();

            // Looks the parameter up through the master's Parameters context. SingleOrDefault
            // returns null when there is no match, which CreateModelFromEntity then passes on, and
            // it throws if two parameters of one action share the name.
            var entity = Master.Parameters.EntityDBSet
                .SingleOrDefault(param => param.CustomActionID == customActionId && param.Name == name);
        
            return CreateModelFromEntity(entity);
        }

        public Parameter GetByID(int id)
        {
            AuthorisationUser.AuthorisePrivilegedUser();

            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// This function usually doesn't make the return type you'd expect. It returns a UserFacing parameter which
        /// is a class inherited from the main Parameter class. It does not store the class variables of the main parameter class.
        /// If you are intending to store the data into the EFParameter, use CreateRawModelFromEntity. This function returns the Parameter class.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override Parameter CreateModelFromEntity(EFParameter entity)
        {
            if(entity == null)
            {
                return null;
            }

            // The subclass instance is returned typed as Parameter.
            var model = new UserFacingParameter();

            MapEntityToModel(entity, model);

            return model;
        }
        
        #region Internal
        
        internal IEnumerable<Parameter> GetAllForCustomActionInternal(int customActionID)
        {
            // ToList runs the query at once, and the mapping below stays lazy over the loaded
            // list. Unlike the public methods, this makes no authorisation call.
            var entities = EntityDBSet
                .Where(p => p.CustomActionID == customActionID)
                .OrderBy(p => p.Sequence)
                .ToList();

            var models = entities.Select(entity => CreateRawModelFromEntity(entity));
            
            return models;
        }

        internal Parameter CreateRawModelFromEntity(EFParameter entity)
        {
            if (entity == null)
            {
                return null;
            }

            var model = new Parameter();

            MapEntityToModel(entity, model);

            return model;
        }
        
        #endregion
    
        #region Sequence methods...
        
        public void DemoteInSequence(int id)
        {
            AuthorisationUser.AuthorisePrivilegedUser();

            var entity = GetEntityByID(id);

            ValidateNotFromSolutionCustomAction(id, entity.CustomAction);
            
            //We are at the bottom of the sequence
            if (entity.Sequence == GetNextSequenceValueForCustomAction(entity.CustomActionID) - 1)
            {
                return;
            }

            // Moves down one place, then the parameter that held that place moves up into the old
            // one, e.g. demoting sequence 2 of 1,2,3 gives it 3 and gives the former 3 the value
            // 2.
            entity.Sequence = entity.Sequence + 1;

            var swapParameter = entity.CustomAction.Parameters.SingleOrDefault(p =>
                p.ID != id && p.Sequence == entity.Sequence);

            if (swapParameter != null)
            {
                swapParameter.Sequence = swapParameter.Sequence - 1;
            }

            Master.MasterEntities.SaveChanges();
        }

        public void PromoteInSequence(int id)
        {   
            AuthorisationUser.AuthorisePrivilegedUser();
            
            var entity = GetEntityByID(id);
            ValidateNotFromSolutionCustomAction(id, entity.CustomAction);

            //We are at the top of the sequence  
            if(entity.Sequence == GetMinimumSequenceValueForCustomAction(entity.CustomActionID)) 
            {
                return;
            }

            // Moves up one place and pushes the parameter that held that place down, e.g.
            // promoting 3 of 1,2,3 swaps it with 2.
            entity.Sequence = entity.Sequence - 1;
           
            var swapParameter = entity.CustomAction.Parameters.SingleOrDefault(p => 
                p.ID != id && p.Sequence == entity.Sequence);

            if (swapParameter != null)
            {
                swapParameter.Sequence = swapParameter.Sequence + 1;
            }

            Master.MasterEntities.SaveChanges();
        }
        
        /// <summary>
        /// Returns 1 when the action has no parameters or none has a Sequence; otherwise it returns
        /// the smallest Sequence, e.g. 2,4,7 gives 2.
        /// </summary>
        private int GetMinimumSequenceValueForCustomAction(int customActionID)
        {
            var minimumSequenceValue = 1; 
            if (Master.MasterEntities.EFParameters.Any(p => p.CustomActionID == customActionID))
            {
                var allParametersWithSequenceValues = Master.MasterEntities.EFParameters
                    .Where(p => p.CustomActionID == customActionID)
                     .Where(p => p.Sequence.HasValue);
                if(allParametersWithSequenceValues.Count() > 0)
                {
                    minimumSequenceValue = allParametersWithSequenceValues.Min(p => p.Sequence.Value);
                }
            }

            return minimumSequenceValue;
        }

        /// <summary>
        /// Returns one more than the largest Sequence, e.g. 1,2,5 gives 6, or 1 when the action has
        /// no sequenced parameters.
        /// </summary>
        private int GetNextSequenceValueForCustomAction(int customActionID)
        {
            var nextSequenceValue = 1; 
            if (Master.MasterEntities.EFParameters.Any(p => p.CustomActionID == customActionID))
            {
                var allParametersWithSequenceValues = Master.MasterEntities.EFParameters
                    .Where(p => p.CustomActionID == customActionID)
                    .Where(p => p.Sequence.HasValue);
                if(allParametersWithSequenceValues.Count() > 0)
                {
                    nextSequenceValue = allParametersWithSequenceValues.Max(p => p.Sequence.Value) + 1;
                }
            }

            return nextSequenceValue;
        }
        
        #endregion
        
        #region Validation...

        static void ValidateNotFromSolutionCustomAction(int parameterID, EFCustomAction exportEntity)
        {
            // A custom action with a SolutionID belongs to a solution, so its parameters are
            // locked.
            if (exportEntity.SolutionID != null)
            {
                var messages = new List<Message>
                {
                    new Message($"CANNOT_UPDATE_SOLUTION_ITEM:CustomAction:{exportEntity.Name}")
                };
                
                throw new NotValidException(new Report(nameof(Parameter), parameterID.ToString(), messages));
            }
        }
        
        void Validate(Parameter model, bool bypassSolutionLock = false)
        {
            // Validation attributes in model
            var messages = ValidateModel(model);

            // Check for unique Name for this custom model.
            var customAction = Master.CustomActions.FindEntityByID(model.CustomActionID);
            if (customAction == null)
            {
                // When the custom action is missing, the lock, uniqueness and type checks below
                // are skipped because they need it.
                messages.Add(new Message(nameof(model.CustomActionID), "INVALID_VALUE"));
            }

            if (!bypassSolutionLock)
            {
                // You cannot update apps/parameters that are from solutions.
                if (customAction != null && customAction.SolutionID != null)
                {
                    messages.Add(new Message(nameof(model.CustomActionID),
                        $"CANNOT_UPDATE_SOLUTION_ITEM:CustomAction:{customAction.Name}"));
                }
            }
            
            // Names are compared without regard to case and against the action's other parameters
            // only, so a model keeps its own name on update; a null name skips the check.
            if (customAction != null && customAction.Parameters.Any(p => (p.ID != model.ID && model.Name != null && p.Name.ToLower() == model.Name.ToLower())))
            {
                messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
            }

            //  Validate types
            switch (customAction?.Type)
            {
                case "Query":
                    if (!typeof(MasterConstants.ParameterTypes.QueryParameterTypes).AsDictionary().ContainsValue(model.Type))
                    {
                        messages.Add(new Message(nameof(model.Type), "INVALID_VALUE"));
                    }

                    break;
                case "Rebate Calculation":
                    if (!typeof(MasterConstants.ParameterTypes.RebateCalculationParameterTypes).AsDictionary().ContainsValue(model.Type))
                    {
                        messages.Add(new Message(nameof(model.Type), "INVALID_VALUE"));
                    }

                    break;
                case "Scheduled":
                    if (!typeof(MasterConstants.ParameterTypes.ScheduledParameterTypes).AsDictionary().ContainsValue(model.Type))
                    {
                        messages.Add(new Message(nameof(model.Type), "INVALID_VALUE"));
                    }

                    break;
            }
            
            // Throw message if anything is invalid
            if (messages.Any())
            {
                throw new NotValidException(new Report(nameof(Parameter), model.ID.ToString(), messages));
            }
        }

        #endregion
    }
}
