namespace Shared.Web
{
    /// <summary>
    /// The JSON reply of an action that returns one value: {"data": value}. The member is written
    /// in lower case, the name the replies give it (and a member can't share its class's name).
    /// </summary>
    public class Data<T>
    {
        public Data(T data)
        {
            this.data = data;
        }

        public T data { get; }
    }
}
