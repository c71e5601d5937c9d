/*
 * Per-user measure formatting for a database: CRUD and a listing for the current user within one
 * database ID. It builds on the IUserMeasureFormattingProvider contract it inherits.
 */
using Dorlavex.Master.Models;
using Dorlavex.Query;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IUserMeasureFormattingContext : IUserMeasureFormattingProvider
    {
        void Create(UserMeasureFormatting model);

        void Delete(int id);

        IEnumerable<UserMeasureFormatting> GetAllForCurrentUserDatabase(int databaseID);

        UserMeasureFormatting GetByID(int id);

        void Update(UserMeasureFormatting model);
    }
}
