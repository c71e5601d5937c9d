namespace Shared.Web
{
    /// <summary>
    /// The JSON reply of an action that succeeded and has nothing to return: {}.
    /// </summary>
    public class OK
    {
    }
}
