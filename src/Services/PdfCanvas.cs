using System.Buffers.Binary;
using System.Globalization;
using System.IO;
using System.IO.Compression;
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
/// and a text's y is the top of its line. Text is drawn in a regular and a bold TrueType font of
/// the machine, Arial from the Fonts folder or else DejaVu Sans, each embedded whole as a Type0
/// font of glyph ids (Identity-H) with the widths and a ToUnicode map of the glyphs used, so any
/// character the font has prints and can be copied; one it lacks prints as the font's glyph 0.
/// A run of Arabic or Hebrew characters is drawn right to left.
/// </summary>
public sealed class PdfCanvas
{
    private static readonly Lazy<TrueTypeFont> Regular = new(() => TrueTypeFont.Load("arial.ttf", "DejaVuSans.ttf"));
    private static readonly Lazy<TrueTypeFont> Bold = new(() => TrueTypeFont.Load("arialbd.ttf", "DejaVuSans-Bold.ttf"));

    /// <summary>WinAnsi codes 128 to 159 in order; '\0' marks a code that has no character.</summary>
    private const string WinAnsiHigh = "€\0‚ƒ„…†‡ˆ‰Š‹Œ\0Ž\0\0‘’“”•–—˜™š›œ\0žŸ";

    private readonly double _width;
    private readonly double _height;
    private readonly StringBuilder _content = new();
    private readonly List<(byte[] Bytes, int PixelWidth, int PixelHeight)> _images = [];
    /// <summary>The glyphs the regular and the bold font have drawn, each with its character.</summary>
    private readonly Dictionary<ushort, char>[] _used = [new(), new()];

    public PdfCanvas(double width, double height)
    {
        _width = width;
        _height = height;
    }

    public void FillRect(double x, double y, double width, double height, PdfColor color) =>
        Append($"{Rgb(color)} rg {N(x)} {N(_height - y - height)} {N(width)} {N(height)} re f");

    public void Line(double x1, double y1, double x2, double y2, PdfColor color) =>
        Append($"{Rgb(color)} RG 0.8 w {N(x1)} {N(_height - y1)} m {N(x2)} {N(_height - y2)} l S");

    public void Text(string text, double x, double y, double size, bool bold = false, PdfColor color = default)
    {
        var font = bold ? Bold.Value : Regular.Value;
        var glyphs = new StringBuilder();
        foreach (var c in VisualOrder(text))
        {
            var glyph = font.Glyph(c);
            _used[bold ? 1 : 0].TryAdd(glyph, c);
            glyphs.Append(glyph.ToString("X4"));
        }
        Append($"BT /{(bold ? "F2" : "F1")} {N(size)} Tf {Rgb(color)} rg {N(x)} {N(_height - y - font.Ascender * size)} Td <{glyphs}> Tj ET");
    }

    /// <summary>
    /// Centres a regular-weight line on the page, measured with the font's advance widths.
    /// </summary>
    public void TextCentered(string text, double y, double size, PdfColor color) =>
        Text(text, (_width - text.Sum(c => Regular.Value.Advance(Regular.Value.Glyph(c))) * size) / 2, y, size, false, color);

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
        // Each font's descendant, descriptor, file and ToUnicode map follow the images.
        TrueTypeFont[] fonts = [Regular.Value, Bold.Value];
        int Part(int font, int part) => 7 + _images.Count + 4 * font + part;
        Write("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
        Object("<< /Type /Catalog /Pages 2 0 R >>");
        Object("<< /Type /Pages /Kids [3 0 R] /Count 1 >>");
        Object($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {N(_width)} {N(_height)}] /Contents 6 0 R " +
               $"/Resources << /Font << /F1 4 0 R /F2 5 0 R >> /XObject << {images}>> >> >>");
        for (var font = 0; font < 2; font++)
            Object($"<< /Type /Font /Subtype /Type0 /BaseFont /{fonts[font].Name} /Encoding /Identity-H " +
                   $"/DescendantFonts [{Part(font, 0)} 0 R] /ToUnicode {Part(font, 3)} 0 R >>");
        Object($"<< /Length {content.Length} >>", content);
        foreach (var (bytes, pixelWidth, pixelHeight) in _images)
            Object($"<< /Type /XObject /Subtype /Image /Width {pixelWidth} /Height {pixelHeight} /ColorSpace /DeviceRGB " +
                   $"/BitsPerComponent 8 /Filter /DCTDecode /Length {bytes.Length} >>", bytes);
        for (var font = 0; font < 2; font++)
        {
            var (file, used) = (fonts[font], _used[font].OrderBy(pair => pair.Key).ToList());
            Object($"<< /Type /Font /Subtype /CIDFontType2 /BaseFont /{file.Name} " +
                   "/CIDSystemInfo << /Registry (Adobe) /Ordering (Identity) /Supplement 0 >> " +
                   $"/FontDescriptor {Part(font, 1)} 0 R /CIDToGIDMap /Identity " +
                   $"/W [{string.Concat(used.Select(pair => $"{pair.Key} [{N(file.Advance(pair.Key) * 1000)}] "))}] >>");
            Object($"<< /Type /FontDescriptor /FontName /{file.Name} /Flags 32 " +
                   $"/FontBBox [{string.Join(" ", file.BoundingBox.Select(value => N(value * 1000)))}] /ItalicAngle 0 " +
                   $"/Ascent {N(file.Ascender * 1000)} /Descent {N(file.Descender * 1000)} /CapHeight {N(file.Ascender * 1000)} " +
                   $"/StemV 80 /FontFile2 {Part(font, 2)} 0 R >>");
            Object($"<< /Length {file.Compressed.Length} /Length1 {file.Length} /Filter /FlateDecode >>", file.Compressed);
            var map = new StringBuilder("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n" +
                "/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n" +
                "/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
            foreach (var chunk in used.Chunk(100))
            {
                map.Append($"{chunk.Length} beginbfchar\n");
                foreach (var (glyph, c) in chunk) map.Append($"<{glyph:X4}> <{(int)c:X4}>\n");
                map.Append("endbfchar\n");
            }
            map.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend");
            var mapBytes = Encoding.Latin1.GetBytes(map.ToString());
            Object($"<< /Length {mapBytes.Length} >>", mapBytes);
        }
        Object($"<< /Title ({Encode(title)}) /Creator ({Encode(creator)}) >>");

        var xref = output.Position;
        var table = new StringBuilder($"xref\n0 {offsets.Count + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets) table.Append($"{offset:D10} 00000 n \n");
        Write(table.ToString());
        Write($"trailer\n<< /Size {offsets.Count + 1} /Root 1 0 R /Info {offsets.Count} 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        File.WriteAllBytes(path, output.ToArray());
    }

    private void Append(string operation) => _content.Append(operation).Append('\n');

    /// <summary>
    /// Puts each run of Arabic or Hebrew characters, with the spaces and punctuation between two of
    /// them, in right-to-left order; everything else stays left to right.
    /// </summary>
    private static char[] VisualOrder(string text)
    {
        var chars = text.ToCharArray();
        for (var start = 0; start < chars.Length; start++)
        {
            if (!IsRightToLeft(chars[start])) continue;
            var end = start;
            for (var next = start + 1; next < chars.Length && (IsRightToLeft(chars[next]) || char.IsWhiteSpace(chars[next]) || char.IsPunctuation(chars[next])); next++)
                if (IsRightToLeft(chars[next])) end = next;
            Array.Reverse(chars, start, end - start + 1);
            start = end;
        }
        return chars;
    }

    /// <summary>The Hebrew and Arabic blocks and the Arabic and Hebrew presentation forms.</summary>
    private static bool IsRightToLeft(char c) => c is >= '\u0590' and <= '\u08FF' or >= '\uFB1D' and <= '\uFDFF' or >= '\uFE70' and <= '\uFEFC';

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

    /// <summary>
    /// What the canvas reads of a TrueType font file: head (units per em, bounding box), hhea
    /// (ascender, descender, number of horizontal metrics), hmtx (advance widths) and the format 4
    /// Unicode cmap. Metrics are in ems.
    /// </summary>
    private sealed class TrueTypeFont
    {
        private readonly byte[] _file;
        private readonly double _unitsPerEm;
        private readonly int _cmap;
        private readonly int _hmtx;
        private readonly int _horizontalMetrics;

        public string Name { get; }
        public int Length => _file.Length;
        public byte[] Compressed { get; }
        public double Ascender { get; }
        public double Descender { get; }
        public double[] BoundingBox { get; }

        /// <summary>
        /// The Windows font from the Fonts folder, or the DejaVu font where that folder lacks it.
        /// </summary>
        public static TrueTypeFont Load(string windowsFile, string dejaVuFile)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), windowsFile);
            return new TrueTypeFont(File.Exists(path) ? path : Path.Combine("/usr/share/fonts/truetype/dejavu", dejaVuFile));
        }

        private TrueTypeFont(string path)
        {
            _file = File.ReadAllBytes(path);
            Name = Path.GetFileNameWithoutExtension(path);
            var head = Table("head");
            var hhea = Table("hhea");
            _unitsPerEm = U16(head + 18);
            BoundingBox = [I16(head + 36) / _unitsPerEm, I16(head + 38) / _unitsPerEm, I16(head + 40) / _unitsPerEm, I16(head + 42) / _unitsPerEm];
            Ascender = I16(hhea + 4) / _unitsPerEm;
            Descender = I16(hhea + 6) / _unitsPerEm;
            _horizontalMetrics = U16(hhea + 34);
            _hmtx = Table("hmtx");
            // The Unicode subtable: platform 0, or Windows (3) with Unicode BMP encoding (1).
            var cmap = Table("cmap");
            for (var record = cmap + 4; record < cmap + 4 + 8 * U16(cmap + 2) && _cmap == 0; record += 8)
            {
                var subtable = cmap + (int)BinaryPrimitives.ReadUInt32BigEndian(_file.AsSpan(record + 4));
                if (U16(subtable) == 4 && (U16(record) == 0 || U16(record) == 3 && U16(record + 2) == 1)) _cmap = subtable;
            }
            using var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal)) zlib.Write(_file);
            Compressed = compressed.ToArray();
        }

        /// <summary>The glyph of a character through the cmap's segments; 0 where it has none.</summary>
        public ushort Glyph(char c)
        {
            var segments = U16(_cmap + 6) / 2;
            var ends = _cmap + 14;
            var starts = ends + 2 * segments + 2;
            var deltas = starts + 2 * segments;
            var rangeOffsets = deltas + 2 * segments;
            for (var segment = 0; segment < segments; segment++)
            {
                if (U16(ends + 2 * segment) < c) continue;
                var start = U16(starts + 2 * segment);
                if (start > c) return 0;
                var delta = U16(deltas + 2 * segment);
                var rangeOffset = U16(rangeOffsets + 2 * segment);
                if (rangeOffset == 0) return (ushort)(c + delta);
                var glyph = U16(rangeOffsets + 2 * segment + rangeOffset + 2 * (c - start));
                return glyph == 0 ? (ushort)0 : (ushort)(glyph + delta);
            }
            return 0;
        }

        /// <summary>Glyphs past the last horizontal metric take its advance.</summary>
        public double Advance(ushort glyph) => U16(_hmtx + 4 * Math.Min(glyph, _horizontalMetrics - 1)) / _unitsPerEm;

        private int Table(string tag) => Enumerable.Range(0, U16(4)).Select(index => 12 + 16 * index)
            .Where(record => Encoding.ASCII.GetString(_file, record, 4) == tag)
            .Select(record => (int)BinaryPrimitives.ReadUInt32BigEndian(_file.AsSpan(record + 8))).First();

        private int U16(int offset) => BinaryPrimitives.ReadUInt16BigEndian(_file.AsSpan(offset));

        private int I16(int offset) => BinaryPrimitives.ReadInt16BigEndian(_file.AsSpan(offset));
    }
}
