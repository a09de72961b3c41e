// Stand-in font lookup for the PDF stand-ins (QuestPDF, GemBox.Pdf): every family maps to DejaVu Sans from fonts-dejavu-core.
using PdfSharp.Fonts;

namespace StubFonts;

internal class FontResolver : IFontResolver
{
    public static void Use() => GlobalFontSettings.FontResolver ??= new FontResolver();

    public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new(bold ? "DejaVuSans-Bold" : "DejaVuSans");

    public byte[] GetFont(string faceName) => File.ReadAllBytes($"/usr/share/fonts/truetype/dejavu/{faceName}.ttf");
}
