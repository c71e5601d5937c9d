/*
 * Reads and replaces, for one mapping type, the mapped items and their property mappings.
 * GetMappedProperties groups property mappings under their mapped item as APIMappedProperty
 * objects, and SetMappings accepts that same shape back, turns it into a dictionary keyed by new
 * MappedItem objects and hands it over in one call. A separate read collects, for each owner
 * mapping, the distinct values that Master items hold for that mapping's source property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Dorlavex.CRM.Models;

namespace Dorlavex.Controllers.API.CRM
{
    /// <summary>
    /// One owner mapping together with the distinct potential values, each paired with a boolean,
    /// found for its source property.
    /// </summary>
    public class APIMappedOwnerItem
    {
        public List<KeyValuePair<string,bool>> DistinctPotentialValuesForOwnerMapping { get; set; }
        public string Item { get; set; }
        public int MappedItemID { get; set; }
        public string Source { get; set; }
        public string SyncItemSourceProperty { get; set; }
    }

    /// <summary>
    /// UI shape of one mapped item and its property mappings, used both for the GET response and
    /// for the SetMappings body.
    /// </summary>
    public class APIMappedProperty
    {
        public List<PropertyMapping> PropertyMappings { get; set; }
        public int Sequence { get; set; }
        public string SyncItem { get; set; }
        public string SyncSource { get; set; }
    }

    [RoutePrefix("crm/api/property-mappings")]
    public class PropertyMappingsController : BaseApiController
    {
        [Route("")]
        [HttpGet]
        public List<APIMappedProperty> GetMappedProperties(string mappingType)
        {
            var mappedProperties = new List<APIMappedProperty>();

            var mappedItems = this.AppContext.CRM.MappedItems.GetMappedItems(mappingType, true);
            var propertyMappings = this.AppContext.CRM.PropertyMappings.GetPropertyMappings(mappingType);

            foreach (var mappedItem in mappedItems)
            {
                // Each mapped item gets the property mappings whose MappedItemID equals its ID,
                // possibly an empty list, so items without mappings still appear.
                var mappedProperty = CreateAPIMappedProperties(propertyMappings.Where(pm => pm.MappedItemID == mappedItem.ID).ToList(), mappedItem, mappedItem.Sequence);
               
                mappedProperties.Add(mappedProperty);
            }

            return mappedProperties;
        }

        [Route("potential-values")]
        [HttpGet]
        public List<APIMappedOwnerItem> GetPotentialValuesForOwnerMappings(string mappingType)
        {
            var ownerMappedItems = new List<APIMappedOwnerItem>();

            var ownerMappings = this.AppContext.CRM.PropertyMappings.GetOwnerMappings(mappingType);
            var mappedItems = this.AppContext.CRM.MappedItems.GetMappedItems(mappingType, true);

            foreach (var mapping in ownerMappings)
            {
                var distinctPotentialValues = new List<KeyValuePair<string, bool>>();
                // Single throws unless exactly one mapped item of this type has the owner
                // mapping's MappedItemID.
                var mappedItem = mappedItems.Single(i => i.ID == mapping.MappedItemID);
                // Source and item joined by an underscore: SyncSource "A" and SyncItem "B" give
                // "A_B".
                var concatSource = mappedItem.SyncSource + "_" + mappedItem.SyncItem;
                var potentialValues = this.AppContext.Master.Items.GetDistinctCRMMappingValues(mappedItem.ID, concatSource, mapping.SyncItemSourceProperty);
                distinctPotentialValues.AddRange(potentialValues);

                var mappedItemResponse = CreateAPIMappedOwnerItem(mapping, mappedItem, distinctPotentialValues);
                
                ownerMappedItems.Add(mappedItemResponse);
            }
                      
            return ownerMappedItems;
        }

        [Route("set-mappings")]
        [HttpPost]
        public void SetMappings([FromUri] string mappingType, [FromBody] List<APIMappedProperty> mappedProperties)
        {
            // Keys are new MappedItem objects built from the body, so no ID is carried over, and
            // Type comes from the query string rather than the body.
            var mappedItemPropertyMappingsDictionary = new Dictionary<MappedItem, List<PropertyMapping>>();

            // Convert the APIMappedProperty into Dictionary<MappedItem, List<PropertyMappings>>
            // because we want to provide a separate model for the UI
            foreach (var b in mappedProperties)
            {
                mappedItemPropertyMappingsDictionary.Add(
                    new MappedItem
                    {
                        SyncItem = b.SyncItem,
                        SyncSource = b.SyncSource,
                        Sequence = b.Sequence,
                        Type = mappingType
                    }, 
                    b.PropertyMappings);
            }

            this.AppContext.CRM.MappedItems.ReplaceItemsAndPropertyMappingsForEntity(mappedItemPropertyMappingsDictionary, mappingType);
        }
                
        /// <summary>
        /// sequence is passed separately, but the only caller supplies mappedItem.Sequence, so the
        /// result carries the item's own order.
        /// </summary>
        private static APIMappedProperty CreateAPIMappedProperties(List<PropertyMapping> propertyMappings, MappedItem mappedItem, int sequence)
        {
            var mappedProperty = new APIMappedProperty
            {
                PropertyMappings = propertyMappings,
                Sequence = sequence,
                SyncItem = mappedItem.SyncItem,
                SyncSource = mappedItem.SyncSource,
            };

            return mappedProperty;
        }

        private APIMappedOwnerItem CreateAPIMappedOwnerItem(PropertyMapping mapping, MappedItem mappedItem, List<KeyValuePair<string, bool>> distinctPotentialValues)
        {
            var mappedItemResponse = new APIMappedOwnerItem
            {
                DistinctPotentialValuesForOwnerMapping = distinctPotentialValues,
                Item = mappedItem.SyncItem,
                MappedItemID = mapping.MappedItemID,
                Source = mappedItem.SyncSource,
                SyncItemSourceProperty = mapping.SyncItemSourceProperty
            };

            return mappedItemResponse;
        }
    }
}
