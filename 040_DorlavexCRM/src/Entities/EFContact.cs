using System;
using System.Collections.Generic;

namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [Contact] table. Accounts, contacts and leads share it and are told apart by
    /// Type; a contact's account is the row named by ParentID. An account's Location is stored in
    /// the Office column.
    /// </summary>
    public class EFContact
    {
        public int ID { get; set; }
        public string Type { get; set; }
        public int? ParentID { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string Office { get; set; }
        public int? PaymentStatusID { get; set; }
        public string Company { get; set; }
        public string Prefix { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public int? JobTitleID { get; set; }
        public bool IsPrimary { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Postcode { get; set; }
        public string Country { get; set; }
        public string MailStreet { get; set; }
        public string MailCity { get; set; }
        public string MailState { get; set; }
        public string MailPostcode { get; set; }
        public string MailCountry { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
        public int? ContactMethodID { get; set; }
        public int? OwnerID { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public int CreatedByID { get; set; }
        public DateTime CreatedOn { get; set; }
        public int ModifiedByID { get; set; }
        public DateTime ModifiedOn { get; set; }

        public virtual EFContact Parent { get; set; }
        public virtual ICollection<EFContact> Children { get; set; } = new HashSet<EFContact>();

        /// <summary>
        /// Activities whose ParentID is this row.
        /// </summary>
        public virtual ICollection<EFActivity> Activities { get; set; } = new HashSet<EFActivity>();

        /// <summary>
        /// Attendees whose ContactID is this row.
        /// </summary>
        public virtual ICollection<EFAttendee> Attendees { get; set; } = new HashSet<EFAttendee>();
    }
}
