namespace Shared.Security
{
    /// <summary>A stored password: its hash, the salt it was made with and the name of its <see cref="CredentialScheme"/>.</summary>
    public interface IPasswordDetails
    {
        string HashedPassword { get; set; }
        string Salt { get; set; }
        string HashScheme { get; set; }
    }
}
