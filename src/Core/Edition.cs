namespace DaltaRen.Desktop.Core;

public static class Edition
{
    // Ultimate is the only edition authorized to access the custom-component
    // managers; Basic and Cost contain no such access.
    public static ProductEdition Current { get; } = ProductEdition.Ultimate;
    /// <summary>
    /// The Cost and Ultimate editions include the lowest-cost search.
    /// </summary>
    public static bool HasLowestCost => Current != ProductEdition.Basic;
    public static bool HasCustomComponents => Current == ProductEdition.Ultimate;
    /// <summary>
    /// Any value other than Basic or Cost falls through to the Ultimate icon and suffix.
    /// </summary>
    public static string IconPath => Current switch
    {
        ProductEdition.Basic => "pack://application:,,,/Assets/daltaren-basic.ico",
        ProductEdition.Cost => "pack://application:,,,/Assets/daltaren-cost.ico",
        _ => "pack://application:,,,/Assets/daltaren-ultimate.ico"
    };
    public static string Suffix => Current switch
    {
        ProductEdition.Basic => "Basic",
        ProductEdition.Cost => "Cost",
        _ => "Ultimate"
    };
}
