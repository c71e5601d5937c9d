/*
 * A solution with its owner, install and version dates, link flag and counts of the items it
 * contains.
 */
using Newtonsoft.Json;
using Dorlavex.Identity;
using System;

namespace Dorlavex.Models.WebApi
{
    public class Solution : WebApiObject
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool Description { get; set; }

        /// <summary>
        /// OwnerID is a non-nullable int, unlike Favourite's OwnerID. Here it goes through
        /// GlobalIdentifierConverter&lt;UserId&gt;.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int OwnerID { get; set; }
        public DateTime InstallDate { get; set; }
        public DateTime VersionDate { get; set; }
        public int DatabasesCount { get; set; }
        public int FavouritesCount { get; set; }
        public int DashboardsCount { get; set; }
        public int CustomActionsCount { get; set; }
        public int ConnectorsCount { get; set; }
        public bool Linked { get; set; }
    }
}
