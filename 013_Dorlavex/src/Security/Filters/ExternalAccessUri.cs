/*
 * Parses a referrer URI to find a dashboard/ or favourite/ segment that is directly followed by
 * external/ and then a non-blank ID segment. Segments are compared without regard to case. When
 * this matches, Entity, the lower-cased ExternalID and IsValid are set; otherwise all three keep
 * their defaults.
 */
using System;
using System.Linq;

namespace Dorlavex.Security.Filters
{
    public class ExternalAccessUri
    {
        private const string DashboardEntitySegment = "dashboard/";
        private const string FavouriteEntitySegment = "favourite/";
        private const string ExternalEntitySegment = "external/";

        private Uri AccessUri;

        public ExternalAccessUri(Uri uri)
        {
            AccessUri = uri;
            // A null uri throws when Segments is read; both anonymous-access filters catch that.
            Initialize();
        }

        public string Entity { get; private set; }
        public string ExternalID { get; private set; }

        public bool IsValid { get; private set; }

        private void Initialize()
        {
            var isValidLocation = false;
            var entitySegmentIndex = 0;
            var externalSegmentIndex = 0;
            string entity = null;
            for (var i = 0; i < AccessUri.Segments.Length; i++)
            {
                var currSegment = AccessUri.Segments[i].ToLower();

                if (currSegment == DashboardEntitySegment)
                {
                    entitySegmentIndex = i;
                    entity = "Dashboard";
                }
                else if (currSegment == FavouriteEntitySegment)
                {
                    entitySegmentIndex = i;
                    entity = "Favourite";
                }
                else if (currSegment == ExternalEntitySegment)
                {
                    externalSegmentIndex = i;
                }
            }

            // Only the last occurrence of each marker counts. For /Dashboard/External/AbC the
            // segments are "/", "dashboard/", "external/" and "AbC", so 2 == 1 + 1 and ExternalID
            // becomes "abc"; with a trailing slash it would be "abc/".
            if (externalSegmentIndex == (entitySegmentIndex + 1))
                isValidLocation = true;

            if (isValidLocation)
            {
                var externalID = AccessUri.Segments.ElementAtOrDefault(externalSegmentIndex + 1);
			    if (!string.IsNullOrWhiteSpace(externalID))
                {
                    Entity = entity;
				    ExternalID = externalID.ToLower();
                    IsValid = true;
                }
            }
        }
    }
}
