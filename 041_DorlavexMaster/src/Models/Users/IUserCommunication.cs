/*
 * Settable email and phone strings for a user.
 */
namespace Dorlavex.Master.Models.Users
{
 
    public interface IUserCommunication
    {
        string Email { get; set; }
        string Phone { get; set; }
    }
}
