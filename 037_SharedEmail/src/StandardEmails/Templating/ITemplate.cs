/*
 * Renders a template to a string from a model of type T.
 */
namespace Shared.Email.StandardEmails.Templating
{
    public interface ITemplate<in T> where T : ITemplateModel
    {
        string Execute(T model);
    }
}
