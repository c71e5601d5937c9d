using Dorlavex.Models.Master;

namespace Dorlavex.Controllers.API.Users.SaveUserValidation
{
    /// <summary>
    /// Holds the licence type before and after the save, each compared against "Partner".
    /// </summary>
    public class ValidatePartnerLicenceHasNotBeenChangedCommand
    {
        public string CurrentLicenceType { get; set;}
        public string UpdatedLicenceType { get; set; }
    }
}
