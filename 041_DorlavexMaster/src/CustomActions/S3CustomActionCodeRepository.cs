/*
 * Reads custom action code as text from an S3 bucket. It finds the object from the current
 * organisation's ID and the action's ID.
 */
using System.IO;
using Dorlavex.Master.AWS.S3;
using Dorlavex.Master.Models;
using Shared.App.Session;

namespace Dorlavex.Master.CustomActions
{
    internal class S3CustomActionCodeRepository : ICustomActionCodeRepository
    {
        public S3CustomActionCodeRepository(IS3Facade s3Facade, string bucketName, IOrganisationProvider organisationProvider) {
            S3Facade = s3Facade;
            BucketName = bucketName;
            OrganisationProvider = organisationProvider;
        }

        private IS3Facade S3Facade { get; }
        private string BucketName { get; }
        private IOrganisationProvider OrganisationProvider { get; }

        public string GetCode(ICustomAction customAction)
        {
            var organisationId = OrganisationProvider.Organisation.ID;
            // The key is the lowercased organisation ID, a slash, then the action ID with ".csx".
            // For example, action 42 in organisation "ABC" becomes "abc/42.csx". Both the stream
            // and the reader are disposed after the whole file is read.
            using (var stream = S3Facade.GetObjectStream(BucketName, $"{organisationId.ToString().ToLowerInvariant()}/{customAction.ID}.csx"))
            using (var readfile = new StreamReader(stream))
            {
                return readfile.ReadToEnd();
            }
        }
    }
}
