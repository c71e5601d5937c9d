/*
 * Maps the command's layout model to a new entity, stamps it with the command's database ID and
 * adds it to the layout set. Nothing is saved here; the insert waits for the context's
 * SaveChanges.
 */
using AutoMapper;
using System.Data.Entity;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.StatementLayout
{
    public class CreateNewStatementLayoutHandler : ICommandHandler<CreateNewStatementLayoutCommand>
    {
        private readonly DbSet<EFStatementLayout> _dbStatementLayouts;
        private readonly IMapper _mapper;

        public CreateNewStatementLayoutHandler(DbSet<EFStatementLayout> dbStatementLayouts, IMapper mapper)
        {
            _dbStatementLayouts = dbStatementLayouts;
            _mapper = mapper;
        }

        public void Handle(CreateNewStatementLayoutCommand command)
        {
            var dbStatementLayout = _mapper.Map<EFStatementLayout>(command.StatementLayout);
            // This is set after mapping, so the command's database ID replaces anything the mapper
            // copied.
            dbStatementLayout.DatabaseID = command.DatabaseID;
            _dbStatementLayouts.Add(dbStatementLayout);
        }
    }
}
