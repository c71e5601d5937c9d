// The application class that ASP.NET compiles from Global.asax (Inherits="Dorlavex.MvcApplication"); the precompiled
// views (002-011, 043-052) name it as ASP.global_asax for their ApplicationInstance property.
namespace ASP
{
    public class global_asax : Dorlavex.MvcApplication
    {
    }
}
