namespace Shared.Web
{
    /// <summary>
    /// The JSON reply of an action that saved a record: {"id": its ID}. The member is written in
    /// lower case, the name the replies give it (and a member can't share its class's name).
    /// </summary>
    public class ID<T>
    {
        public ID(T id)
        {
            this.id = id;
        }

        public T id { get; }
    }
}
