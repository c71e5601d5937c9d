namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [Attendee] table: one person at an activity, linked to a contact row, to a
    /// user, or to a name and email only.
    /// </summary>
    public class EFAttendee
    {
        public int ID { get; set; }
        public int ActivityID { get; set; }
        public int? ContactID { get; set; }
        public int? UserID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
