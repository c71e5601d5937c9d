/*
 * Validates a database model in two steps: first the shared validation messages, then, if asked, a
 * check that its name is not used by another database. All failures are collected and thrown
 * together as one NotValidException, with a report keyed by the model's ID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NLog;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts.Validators
{
    /// <summary>
    /// This validator was created to make it easier to unit test validation on databases. It was done this way to allow us to mock out certain behaviours like checking for name uniqueness.
    /// </summary>
    public class DatabaseValidator: IDatabaseValidator
    {
        private readonly IMasterEntities _masterEntities;
        private readonly ILogger _logger;

        /// <summary>
        /// The logger comes from NLog for this class rather than being passed in.
        /// </summary>
        public DatabaseValidator(IMasterEntities masterEntities)
        {
            _logger = LogManager.GetCurrentClassLogger();
            _masterEntities = masterEntities;
        }

        public void ValidateDatabaseModel(Models.Database model, bool validateNameUnique = false)
        {
            var errors = ValidateObject(model);

            if (validateNameUnique)
            {
                _logger.Debug("Validating name {database.name} is not already being used", model.Name);
                // A name clash counts only when another database, with a different ID, has the
                // same name and at least one version row. A same-named database with no versions
                // is ignored.
                var databasesWithTheSameName = _masterEntities.EFDatabases.Any(d =>
                    d.ID != model.ID && d.Name == model.Name && _masterEntities.EFVersions.Any(v => v.DatabaseID == d.ID));

                if (databasesWithTheSameName)
                {
                    // This is appended to the list returned by ValidateObject, so it is reported
                    // alongside any field errors.
                    errors.Add(new Message("Name", "NOT_UNIQUE"));
                }
            }

            if (errors.Any())
            {
                _logger.Error("{database.title} failed validation with {count} reasons", model.Title, errors.Count);
                throw new NotValidException(new Report("Database", model.ID.ToString(), errors));
            }
            _logger.Debug("{database.title} has passed validation", model.Title);
        }

        private static List<Message> ValidateObject<T>(T obj)
        {
            return Shared.Validation.ValidationUtilities.GetValidationMessages<T>(obj);
        }
    }
}
