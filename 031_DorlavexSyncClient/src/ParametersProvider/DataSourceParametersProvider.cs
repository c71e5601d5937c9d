/*
 * Supplies parameters from a data source by returning the source's own parameter list as a
 * read-only view. Replacing the source calls the base Invalidate first.
 */
using System.Collections.Generic;

namespace Dorlavex.Sync.Client.ParametersProvider
{
    public class DataSourceParametersProvider : AbstractParametersProvider
    {
        private IDataSource _dataSource;

        public DataSourceParametersProvider()
        {

        }

        public DataSourceParametersProvider(IDataSource dataSource)
        {
            DataSource = dataSource;
        }

        public IDataSource DataSource
        {
            get
            {
                return _dataSource;
            }
            set
            {
                // Invalidate runs before the new source is stored, so it happens on every
                // assignment, including null or the same instance.
                Invalidate();
                _dataSource = value;
            }
        }

        public override IReadOnlyList<IParameter> GetParameters()
        {
            // A DataSource must be set first, since the parameterless constructor leaves it null.
            return DataSource.Parameters.AsReadOnly();
        }
    }

}
