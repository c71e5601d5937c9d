/*
 * Counts how many new licences of each kind a user creation or update would use, then checks those
 * counts against what the licence settings allow. LicenceRequest tallies each kind as 0 or 1. A
 * new user counts every licence it asks for. An update counts only licences the existing user
 * lacks, or all requested ones when a template user becomes a normal user. LicenceRequestValidator
 * fails on an invalid licence key, lets super users through, and otherwise gathers every exceeded
 * limit before throwing a single report.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Validation;
using System.Linq;
using Newtonsoft.Json;
using NLog;

namespace Dorlavex.Master.Helpers.LicenceRequestValidation
{
    public class LicenceRequest
    {
        public LicenceRequest()
        {
        }

        /// <summary>
        /// A Partner Dorlavex licence stops CRM and Rebates from being counted. Partner with CRM
        /// set gives all counts 0, while Full with CRM set gives FullCount 1 and CRMCount 1.
        /// Licence strings other than Full and Viewer add nothing to FullCount or ViewerCount.
        /// </summary>
        public LicenceRequest(ILicencedUser newUser)
        {
            if (RequestedFullLicence(newUser.DorlavexLicence)) 
                FullCount++;

            if (RequestedViewerLicence(newUser.DorlavexLicence))
                ViewerCount++;

            if (newUser.CRMLicence && !RequestedPartnerLicence(newUser.DorlavexLicence))
                CRMCount++;

            if (newUser.RebatesLicence && !RequestedPartnerLicence(newUser.DorlavexLicence))
                RebatesCount++;
        }

        /// <summary>
        /// The last argument is true only when an existing template user is being turned into a
        /// non-template user.
        /// </summary>
        public LicenceRequest(ILicencedUser existingUser, ILicencedUser userUpdateModel)
            : this(existingUser, userUpdateModel.DorlavexLicence, userUpdateModel.CRMLicence, userUpdateModel.RebatesLicence,
                existingUser.IsTemplate && !userUpdateModel.IsTemplate)
        {            
        }

        /// <summary>
        /// Unlike the new-user constructor, a Partner licence does not stop CRM or Rebates from
        /// being counted here. Null CRM or Rebates flags count as not requested.
        /// </summary>
        public LicenceRequest(
            ILicencedUser existingUser,
            string dorlavexLicence,
            bool? crmLicence,
            bool? rebatesLicence,
            bool isRevertingFromTemplateUser = false)
        {
            if (NewDorlavexLicenceRequired(dorlavexLicence, existingUser.DorlavexLicence, isRevertingFromTemplateUser))
            {
                if (RequestedFullLicence(dorlavexLicence)) 
                    FullCount++;

                if (RequestedViewerLicence(dorlavexLicence)) 
                    ViewerCount++;
            }

            if (NewCRMLicenceRequired(crmLicence, existingUser.CRMLicence, isRevertingFromTemplateUser)) 
                CRMCount++;

            if (NewRebatesLicenceRequired(rebatesLicence, existingUser.RebatesLicence, isRevertingFromTemplateUser)) 
                RebatesCount++;
        }

        public virtual int CRMCount { get; private set; }
        public virtual int FullCount { get; private set; }
        public virtual int RebatesCount { get; private set; }
        public virtual int ViewerCount { get; private set; }

        private bool NewDorlavexLicenceRequired(string dorlavexLicenceRequested, string existingDorlavexLicence, bool wasTemplateUser)
        {
            // A request of None never needs a licence, while a changed licence or a template
            // revert does. Viewer to Full gives FullCount 1, and Full to Full gives 0 unless
            // reverting from template. Moving to Partner passes this check but matches neither
            // counter.
            return dorlavexLicenceRequested != "None" && (dorlavexLicenceRequested != existingDorlavexLicence || wasTemplateUser);
        }

        private bool NewCRMLicenceRequired(bool? crmLicenceRequested, bool existingCRMLicence, bool wasTemplateUser)
        {
            // A null request counts as false. A user who already holds CRM is counted only on a
            // template revert.
            return crmLicenceRequested.GetValueOrDefault() && (!existingCRMLicence || wasTemplateUser);
        }

        private bool NewRebatesLicenceRequired(bool? rebatesLicenceRequested, bool existingRebatesLicence,
            bool wasTemplateUser)
        {
            return rebatesLicenceRequested.GetValueOrDefault() && (!existingRebatesLicence || wasTemplateUser);
        }

        private bool RequestedFullLicence(string licenceType)
        {
            return licenceType == "Full";
        }

        private bool RequestedViewerLicence(string licenceType)
        {
            return licenceType == "Viewer";
        }

        private bool RequestedPartnerLicence(string licenceType)
        {
            return licenceType == "Partner";
        }
    }

    public class LicenceRequestValidator : ILicenceRequestValidator
    {
        public List<Message> Messages { get; private set; } = new List<Message>();

        public LicenceRequestValidator(
            IAuthorisationRequestor authorisationRequestor,
            ILicenceSettingContext licenceSettingContext)
        {
            AuthorisationRequestor = authorisationRequestor;
            LicenceSettingContext = licenceSettingContext;
        }

        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private ILicenceSettingContext LicenceSettingContext { get; }

        public void Validate(LicenceRequest licenceRequest)
        {
            // An invalid key throws at once with only that message, before the super-user and
            // count checks run.
            if (!LicenceSettingContext.IsLicenceKeyValid())
            {
                Messages.Add(new Message("INVALID_LICENCE_KEY"));
                throw new NotValidException(new Report("User", "DorlavexLicence", Messages));
            }

            // Super users skip every count limit, but not the key check above.
            if (AuthorisationRequestor.IsSuperUser()) 
                return;

            // Counts are compared directly, so with 0 Full licences available a FullCount of 1
            // fails, while equal values pass.
            if (LicenceSettingContext.GetAvailableFullLicencesCount() < licenceRequest.FullCount)
                Messages.Add(new Message("DorlavexLicence", "FULL_LICENCE_COUNT_EXCEEDED"));

            if (LicenceSettingContext.GetAvailableViewerLicencesCount() < licenceRequest.ViewerCount)
                Messages.Add(new Message("DorlavexLicence", "VIEWER_LICENCE_COUNT_EXCEEDED"));
                
            // For CRM and Rebates, the settings context decides from the requested count rather
            // than this class comparing numbers.
            if (!LicenceSettingContext.CanAddUsersWithCRMLicence(licenceRequest.CRMCount))
                Messages.Add(new Message("CRMLicence", "CRM_LICENCE_COUNT_EXCEEDED"));

            if (!LicenceSettingContext.CanAddUsersWithRebatesLicence(licenceRequest.RebatesCount))
                Messages.Add(new Message("RebatesLicence", "REBATES_LICENCE_COUNT_EXCEEDED"));                

            // All exceeded limits are reported together in one exception rather than stopping at
            // the first.
            if (Messages.Any())
                throw new NotValidException(new Report("User", "DorlavexLicence", Messages));
        }
    }
}
