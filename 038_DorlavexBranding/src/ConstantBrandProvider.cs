namespace Dorlavex.Branding;

public class ConstantBrandProvider : IBrandProvider
{
    /// <summary>
    /// Built once and shared, so every caller receives the same Brironix instance.
    /// </summary>
    private static Brand Brand { get; } = Brand.FromName("Brironix");

    public Brand GetBrand() => Brand;
}
