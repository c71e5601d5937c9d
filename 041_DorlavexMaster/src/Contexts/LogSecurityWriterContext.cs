/*
 * Writes security log entries with no permission check. Create validates the model, maps it to a
 * new EFLogSecurity, saves it and copies the generated ID back. MasterEntities is protected so the
 * derived read-and-delete context reuses the same entities.
 */
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts;

public class LogSecurityWriterContext : EntityContext<LogSecurity, EFLogSecurity>, ILogSecurityWriterContext
{
    public LogSecurityWriterContext(IMasterEntities masterEntities) : base(masterEntities)
    {
        MasterEntities = masterEntities;
    }

    protected IMasterEntities MasterEntities { get; }

    public void Create(LogSecurity model)
    {
        Validate(model);

        var entity = new EFLogSecurity();
        MapModelToEntity(model, entity);

        MasterEntities.EFLogSecurities.Add(entity);
        MasterEntities.SaveChanges();

        model.ID = entity.ID;
    }

    public void Validate(LogSecurity model)
    {
        var messages = ValidateModel(model);

        if (messages.Any())
        {
            // Any validation message aborts the write before an entity is created.
            throw new NotValidException(new Report("LogSecurity", model.ID.ToString(), messages));
        }
    }
}
