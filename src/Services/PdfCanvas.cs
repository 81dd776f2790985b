using System.Globalization;
using System.IO;
using System.Text;

namespace DaltaRen.Desktop.Services;

/// <summary>
/// An RGB fill or stroke colour; the default value is black.
/// </summary>
public readonly record struct PdfColor(double R, double G, double B)
{
    public static PdfColor Navy => FromBytes(16, 26, 43);
    public static PdfColor Lime => FromBytes(163, 230, 53);
    public static PdfColor White => FromBytes(255, 255, 255);
    public static PdfColor Cloud => FromBytes(241, 245, 249);
    public static PdfColor Amber => FromBytes(245, 158, 11);
    public static PdfColor Slate => FromBytes(30, 41, 59);
    public static PdfColor Success => FromBytes(22, 163, 74);
    public static PdfColor FooterLine => FromBytes(203, 213, 225);
    public static PdfColor FooterText => FromBytes(71, 85, 105);
    public static PdfColor FooterMuted => FromBytes(148, 163, 184);

    public static PdfColor FromBytes(byte r, byte g, byte b) => new(r / 255.0, g / 255.0, b / 255.0);
}

/// <summary>
/// The program's own one-page PDF writer. Coordinates run down from the page's top-left corner,
/// and a text's y is the top of its line. Text uses the standard Helvetica fonts with WinAnsi
/// encoding, nothing embedded; a character that WinAnsi lacks prints as '?'.
/// </summary>
public sealed class PdfCanvas
{
    /// <summary>Helvetica's ascender, in thousandths of the font size.</summary>
    private const double Ascent = 0.718;

    /// <summary>Helvetica advance widths of the characters 32 to 126, in thousandths.</summary>
    private static readonly int[] HelveticaWidths =
    [
        278, 278, 355, 556, 556, 889, 667, 191, 333, 333, 389, 584, 278, 333, 278, 278,
        556, 556, 556, 556, 556, 556, 556, 556, 556, 556, 278, 278, 584, 584, 584, 556,
        1015, 667, 667, 722, 722, 667, 611, 778, 722, 278, 500, 667, 556, 833, 722, 778,
        667, 778, 722, 667, 611, 722, 667, 944, 667, 667, 611, 278, 278, 278, 469, 556,
        333, 556, 556, 500, 556, 556, 278, 556, 556, 222, 222, 500, 222, 833, 556, 556,
        556, 556, 333, 500, 278, 556, 500, 722, 500, 500, 500, 334, 260, 334, 584
    ];

    /// <summary>WinAnsi codes 128 to 159 in order; '\0' marks a code that has no character.</summary>
    private const string WinAnsiHigh = "€\0‚ƒ„…†‡ˆ‰Š‹Œ\0Ž\0\0‘’“”•–—˜™š›œ\0žŸ";

    private readonly double _width;
    private readonly double _height;
    private readonly StringBuilder _content = new();
    private readonly List<(byte[] Bytes, int PixelWidth, int PixelHeight)> _images = [];

    public PdfCanvas(double width, double height)
    {
        _width = width;
        _height = height;
    }

    public void FillRect(double x, double y, double width, double height, PdfColor color) =>
        Append($"{Rgb(color)} rg {N(x)} {N(_height - y - height)} {N(width)} {N(height)} re f");

    public void Line(double x1, double y1, double x2, double y2, PdfColor color) =>
        Append($"{Rgb(color)} RG 0.8 w {N(x1)} {N(_height - y1)} m {N(x2)} {N(_height - y2)} l S");

    public void Text(string text, double x, double y, double size, bool bold = false, PdfColor color = default) =>
        Append($"BT /{(bold ? "F2" : "F1")} {N(size)} Tf {Rgb(color)} rg {N(x)} {N(_height - y - Ascent * size)} Td ({Encode(text)}) Tj ET");

    /// <summary>
    /// Centres a regular-weight line on the page, measured with Helvetica's widths.
    /// </summary>
    public void TextCentered(string text, double y, double size, PdfColor color) =>
        Text(text, (_width - MeasureWidth(text, size)) / 2, y, size, false, color);

    /// <summary>
    /// Embeds the JPEG as it is (DCTDecode) and scales it into the given box.
    /// </summary>
    public void DrawJpeg(byte[] jpeg, int pixelWidth, int pixelHeight, double x, double y, double width, double height)
    {
        _images.Add((jpeg, pixelWidth, pixelHeight));
        Append($"q {N(width)} 0 0 {N(height)} {N(x)} {N(_height - y - height)} cm /Im{_images.Count} Do Q");
    }

    /// <summary>
    /// Writes a one-page document with the given Title and Creator in its document info.
    /// </summary>
    public void Save(string path, string title, string creator)
    {
        using var output = new MemoryStream();
        var offsets = new List<long>();
        void Write(string text) => output.Write(Encoding.Latin1.GetBytes(text));
        void Object(string body, byte[]? stream = null)
        {
            offsets.Add(output.Position);
            Write($"{offsets.Count} 0 obj\n{body}");
            if (stream is not null)
            {
                Write("\nstream\n");
                output.Write(stream);
                Write("\nendstream");
            }
            Write("\nendobj\n");
        }

        var content = Encoding.Latin1.GetBytes(_content.ToString());
        var images = string.Concat(_images.Select((_, index) => $"/Im{index + 1} {7 + index} 0 R "));
        Write("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
        Object("<< /Type /Catalog /Pages 2 0 R >>");
        Object("<< /Type /Pages /Kids [3 0 R] /Count 1 >>");
        Object($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {N(_width)} {N(_height)}] /Contents 6 0 R " +
               $"/Resources << /Font << /F1 4 0 R /F2 5 0 R >> /XObject << {images}>> >> >>");
        Object("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
        Object("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>");
        Object($"<< /Length {content.Length} >>", content);
        foreach (var (bytes, pixelWidth, pixelHeight) in _images)
            Object($"<< /Type /XObject /Subtype /Image /Width {pixelWidth} /Height {pixelHeight} /ColorSpace /DeviceRGB " +
                   $"/BitsPerComponent 8 /Filter /DCTDecode /Length {bytes.Length} >>", bytes);
        Object($"<< /Title ({Encode(title)}) /Creator ({Encode(creator)}) >>");

        var xref = output.Position;
        var table = new StringBuilder($"xref\n0 {offsets.Count + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets) table.Append($"{offset:D10} 00000 n \n");
        Write(table.ToString());
        Write($"trailer\n<< /Size {offsets.Count + 1} /Root 1 0 R /Info {offsets.Count} 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        File.WriteAllBytes(path, output.ToArray());
    }

    private void Append(string operation) => _content.Append(operation).Append('\n');

    private static double MeasureWidth(string text, double size) =>
        text.Sum(c => c is >= ' ' and <= '~' ? HelveticaWidths[c - ' '] : 556) * size / 1000;

    /// <summary>
    /// A PDF literal string body in WinAnsi: bytes above 126 as octal escapes, the delimiters
    /// escaped, and '?' for a character that WinAnsi lacks.
    /// </summary>
    private static string Encode(string text)
    {
        var result = new StringBuilder();
        foreach (var c in text)
        {
            int code;
            if (c is >= ' ' and <= '~' or >= '\u00a0' and <= '\u00ff') code = c;
            else if (c != '\0' && WinAnsiHigh.IndexOf(c) is var index and >= 0) code = 128 + index;
            else code = '?';
            if (code is '(' or ')' or '\\') result.Append('\\').Append((char)code);
            else if (code > 126) result.Append('\\').Append(Convert.ToString(code, 8));
            else result.Append((char)code);
        }
        return result.ToString();
    }

    private static string Rgb(PdfColor color) => $"{N(color.R)} {N(color.G)} {N(color.B)}";

    private static string N(double value) => Math.Round(value, 3).ToString("0.###", CultureInfo.InvariantCulture);
}
