/*
 * Database data item whose title is generated from its database properties, and which has no
 * children to refresh.
 */
using Dorlavex.Sync.Client.DataItems.DBExtraction;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client.DataItems
{
    public class DorlavexDBDataItem : DataItemCollection
    {
        private DatabaseProperties _databaseProperties;
        
        public virtual DatabaseProperties DatabaseProperties
        {
            // The getter never returns null: a missing or null-assigned value is replaced by a new
            // empty DatabaseProperties on the next read.
            get
            {
                if (_databaseProperties == null)
                {
                    _databaseProperties = new DatabaseProperties();
                }
                return _databaseProperties;
            }
            set
            {
                _databaseProperties = value;
            }
        }
                
        public override string Title => Utilities.GenerateTitle(DatabaseProperties, true);

        /// <summary>
        /// Empty override; calling it leaves the item unchanged.
        /// </summary>
        public override void UpdateChildren(ILogger logger, IParametersProvider parametersProvider)
        {
        }
    }
}
