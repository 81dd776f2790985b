/*
 * Holds fixed branding strings, including the program name, contact details and two guidance lines
 * for generated PDF output.
 */
namespace DaltaRen.Desktop.Core;

public static class DaltaRenBrand
{
    public const string ProgramName = "DaltaRen Solar Calculator";
    public const string Website = "www.solarcalc.example";
    public const string SupportEmail = "support@solarcalc.example";
    public const string PdfGuidanceLine1 = "Indicative results based on user inputs and DaltaRen methodology.";
    public const string PdfGuidanceLine2 = "Verify site and implementation requirements before final adoption.";
}
