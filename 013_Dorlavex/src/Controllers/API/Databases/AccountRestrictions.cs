using System.Collections.Generic;

namespace Dorlavex.Controllers.API.Databases
{
    /// <summary>
    /// One account of a finance database as the account restrictions screen shows it: its code, the
    /// properties from its header row columns and whether the stored setting restricts it.
    /// </summary>
    public class AccountRestrictions
    {
        public string AccountCode { get; set; }
        public Dictionary<string, string> AccountProperties { get; set; }
        public bool Restricted { get; set; }
    }
}
