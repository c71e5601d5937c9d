namespace Dorlavex.Branding;

/// <summary>
/// Supplies the brand the application runs under.
/// </summary>
public interface IBrandProvider
{
    Brand GetBrand();
}
