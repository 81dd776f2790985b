/*
 * Declares enumerations for product editions, area control, battery sizing, charging and load
 * coverage controls, sizing modes and interface languages.
 */
namespace DaltaRen.Desktop.Core;

public enum ProductEdition
{
    Basic,
    Cost,
    Ultimate
}

public enum AreaControl
{
    Unlimited,
    Limited
}

public enum BatterySizingMethod
{
    Floor,
    Ceiling
}

public enum ChargingCoverageControl
{
    AtLeastOne,
    CustomMinimum
}

public enum LoadEnergyCoverageControl
{
    AtLeastOne,
    Range
}

public enum SizingMode
{
    Minimum,
    Maximum
}

public enum AppLanguage
{
    English,
    Arabic,
    French,
    Russian
}
