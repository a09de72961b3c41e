// Stand-in for GemBox.Document, written from the project's callers (CertificationController.CreateBarcode):
// a text box holding a QR DISPLAYBARCODE field, sized by GetPaginator and saved as a one-page PDF through PDFsharp.
using PdfSharp.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace GemBox.Document
{
    public static class ComponentInfo
    {
        public static void SetLicense(string serialKey) { }
    }

    public enum LengthUnit { Point }

    public enum FieldType { DisplayBarcode }

    public enum TextAutoFit { ResizeShapeToFitText }

    public record struct Size(double Width, double Height);

    public record struct Padding(double All);

    public class ParagraphFormat
    {
        public double SpaceAfter { get; set; }
        public double LineSpacing { get; set; }
    }

    public class PaginatorOptions
    {
        public bool UpdateTextBoxHeights { get; set; }
    }

    public class SaveOptions
    {
        public static SaveOptions PdfDefault { get; } = new();
    }

    public class DocumentModel
    {
        public ParagraphFormat DefaultParagraphFormat { get; } = new();
        public List<Section> Sections { get; } = new();

        /// <summary>
        /// Returns nothing and lays out no pages, unlike GemBox.Document's GetPaginator, which
        /// returns a paginator; here it only sets each top-level text box's height to the summed
        /// height of its QR fields.
        /// </summary>
        public void GetPaginator(PaginatorOptions options)
        {
            if (!options.UpdateTextBoxHeights) return;
            foreach (var box in Sections.SelectMany(s => s.Paragraph.Inlines).OfType<TextBox>())
                box.Layout.Size = new Size(box.Layout.Size.Width, box.Paragraph.Inlines.OfType<Field>().Sum(f => f.Matrix.Height * Field.Module));
        }
    }

    public class Section(DocumentModel document, Paragraph paragraph)
    {
        internal Paragraph Paragraph = paragraph;
    }

    public class Paragraph(DocumentModel document, params Inline[] inlines)
    {
        internal Inline[] Inlines = inlines;
    }

    public abstract class Inline { }

    // The instruction is "<data> <type>"; the data is encoded as a QR code drawn 1.5 points a module.
    public class Field : Inline
    {
        internal const double Module = 1.5;
        internal BitMatrix Matrix;

        public Field(DocumentModel document, FieldType fieldType, string code) =>
            Matrix = new QRCodeWriter().encode(code[..code.LastIndexOf(' ')], BarcodeFormat.QR_CODE, 0, 0);
    }

    public class Layout
    {
        public Size Size { get; set; }

        public static Layout Inline(double width, double height, LengthUnit unit) => new() { Size = new Size(width, height) };
    }

    public class TextBoxFormat
    {
        public Padding InternalMargin { get; set; }
        public TextAutoFit AutoFit { get; set; }
    }

    public class TextBox(DocumentModel document, Layout layout, Paragraph paragraph) : Inline
    {
        internal Paragraph Paragraph = paragraph;

        public Layout Layout { get; } = layout;
        public TextBoxFormat TextBoxFormat { get; } = new();

        public FormattedDrawing FormatDrawing() => new(this);
    }

    public class FormattedDrawing(TextBox box)
    {
        /// <summary>
        /// The options argument is ignored and the output is always a one-page PDF sized to the
        /// box, whereas GemBox.Document saves in the format the options name.
        /// </summary>
        public void Save(Stream stream, SaveOptions options)
        {
            using var pdf = new PdfSharp.Pdf.PdfDocument();
            var page = pdf.AddPage();
            page.Width = XUnit.FromPoint(box.Layout.Size.Width);
            page.Height = XUnit.FromPoint(box.Layout.Size.Height);
            using (var g = XGraphics.FromPdfPage(page))
            {
                double top = 0;
                foreach (var field in box.Paragraph.Inlines.OfType<Field>())
                {
                    for (var y = 0; y < field.Matrix.Height; y++)
                        for (var x = 0; x < field.Matrix.Width; x++)
                            if (field.Matrix[x, y]) g.DrawRectangle(XBrushes.Black, x * Field.Module, top + y * Field.Module, Field.Module, Field.Module);
                    top += field.Matrix.Height * Field.Module;
                }
            }
            pdf.Save(stream, false);
        }
    }
}
