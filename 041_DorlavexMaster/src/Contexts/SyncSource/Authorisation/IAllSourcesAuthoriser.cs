/*
 * Authorisation checks for all sources together: reading the sources and reading all items.
 */
namespace Dorlavex.Master.Contexts.SyncSource.Authorisation;

public interface IAllSourcesAuthoriser
{
    void AuthoriseRead();

    void AuthoriseReadAllItems();
}
