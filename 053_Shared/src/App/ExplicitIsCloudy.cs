namespace Shared.App
{
    /// <summary>
    /// An <see cref="IIsCloudy"/> with a given answer.
    /// </summary>
    public class ExplicitIsCloudy : IIsCloudy
    {
        public ExplicitIsCloudy(bool isCloudy)
        {
            Is = isCloudy;
        }

        public bool Is { get; }
    }
}
