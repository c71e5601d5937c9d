// Stand-in for Swashbuckle.Core: the info block of one API version's document.
namespace Swashbuckle.Application
{
    public class Info
    {
        public string version;

        public string title;

        public string description;

        public Info Description(string description)
        {
            this.description = description;
            return this;
        }
    }
}
