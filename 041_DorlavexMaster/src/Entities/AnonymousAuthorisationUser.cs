/*
 * Stands for a user with no identity. Readable properties return fixed values: null username, ID
 * 0, default GlobalID, licence "None" and every flag false. Every setter throws
 * InvalidOperationException, and ProfileID, GroupName, Territory and Team throw even when read.
 */
namespace Dorlavex.Master.Entities
{
    using System;
    using Dorlavex.Master.Helpers.LicenceRequestValidation;

    public class AnonymousAuthorisationUser : IAuthorisationUser, ILicencedUser
    {
        public string Username { get => null; set => throw new InvalidOperationException(); }

        public int ID { get => 0; set => throw new InvalidOperationException(); }

        public Guid GlobalID { get => default; set => throw new InvalidOperationException(); }

        public int? ProfileID => throw new InvalidOperationException();

        public string DorlavexLicence { get => "None"; set => throw new InvalidOperationException(); }

        public bool CRMLicence { get => false; set => throw new InvalidOperationException(); }

        public bool RebatesLicence { get => false; set => throw new InvalidOperationException(); }

        public string GroupName => throw new InvalidOperationException();

        public string Territory => throw new InvalidOperationException();

        public string Team => throw new InvalidOperationException();

        /// <summary>
        /// A new empty Profile is created on each access, so changes made to it are not kept.
        /// </summary>
        public Profile Profile => new Profile();

        public bool IsTemplate { get => false; set => throw new InvalidOperationException(); }

        public bool IsSSOAuthenticated { get => false; set => throw new InvalidOperationException(); }
    }
}
