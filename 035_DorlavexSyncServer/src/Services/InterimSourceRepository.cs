/*
 * Reads sources as SourceDto models by ID or by case-insensitive name. Each entity is mapped
 * through the base class and then through SetDisplayNameForPersonalSource. MapEntityToModelCommon
 * exposes that same two-step mapping to callers outside the class.
 */
using System.Linq;
using Dorlavex.Master.Abstractions.User;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using Shared.Exceptions;

namespace Dorlavex.Sync.Server.Services
{
    public partial class InterimSourceRepository : EntityTypeContext<SourceDto, EFSource>, IInterimSourceRepository
    {
        public InterimSourceRepository(ISyncEntities syncEntities, IObservableUserRepository observableUserRepository)
            : base(syncEntities.EFSources)
        {
            this.ObservableUserRepository = observableUserRepository;
        }

        private IObservableUserRepository ObservableUserRepository { get; }

        public SourceDto GetByID(int id)
        {
            var entity = this.GetEntityByID(id);

            return this.CreateModelFromEntity(entity);
        }

        public SourceDto GetByName(string name)
        {
            // Both sides are lowered, so Sales and SALES match; SingleOrDefault throws if two
            // sources differ only in case, and no match throws NotFoundException.
            var entity = this.EntityDBSet.SingleOrDefault(s => s.Name.ToLower().Equals(name.ToLower()))
                         ?? throw new NotFoundException(typeof(SourceDto));
            return this.CreateModelFromEntity(entity);
        }

        /// <summary>
        /// Public entry to the protected override below, so outside callers get the base mapping
        /// plus the display-name step.
        /// </summary>
        public void MapEntityToModelCommon(EFSource entity, SourceDto model)
        {
            this.MapEntityToModel(entity, model);
        }

        protected override void MapEntityToModel(EFSource entity, SourceDto model)
        {
            // The base mapping runs first so the display-name step works on an already filled
            // model.
            base.MapEntityToModel(entity, model);

            this.SetDisplayNameForPersonalSource(model);
        }
    }
}
