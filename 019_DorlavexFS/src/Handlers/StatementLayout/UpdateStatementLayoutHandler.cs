/*
 * Applies an updated layout model onto the stored layout that has the same ID.
 */
using System.Data.Entity;
using Dorlavex.FS.Entities;
using AutoMapper;
using Models = Dorlavex.FS.Models;
using Shared.ContextHelpers;
using Entities = Dorlavex.FS.Entities;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.StatementLayout
{
    public class UpdateStatementLayoutHandler : ICommandHandler<UpdateStatementLayoutCommand>
    {
        private readonly DbSet<EFStatementLayout> _dbStatementLayouts;
        private readonly IMapper _mapper;

        public UpdateStatementLayoutHandler(DbSet<EFStatementLayout> dbStatementLayouts, IMapper mapper)
        {
            _dbStatementLayouts = dbStatementLayouts;
            _mapper = mapper;
        }

        /// <inheritdoc />
        public void Handle(UpdateStatementLayoutCommand command)
        {
            // Find checks entities the context already tracks before it queries the database.
            var statementLayout = _dbStatementLayouts.Find(command.StatementLayout.ID);
            // Mapping into the existing tracked instance overwrites its properties, so the context
            // sees them as changes; nothing is saved here.
            _mapper.Map(command.StatementLayout, statementLayout);
        }
    }
}
