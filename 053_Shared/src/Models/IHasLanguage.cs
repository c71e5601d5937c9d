namespace Shared.Models
{
    /// <summary>
    /// Something that names the language (culture name) its text should be written in.
    /// </summary>
    public interface IHasLanguage
    {
        string Language { get; }
    }
}
