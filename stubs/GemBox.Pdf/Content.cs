// Stand-in for GemBox.Pdf.Content, written from the project's callers: text, images and forms kept on a page
// and drawn through PDFsharp on save. Points are PDF points with the origin at the page's bottom left.
using System.Text;
using PdfSharp.Drawing;

namespace GemBox.Pdf.Content
{
    public enum PdfTextAlignment { Left, Center }

    public enum PdfFontWeight { Normal, Bold }

    public record PdfFont(string Family, double Size);

    public readonly record struct PdfColor(XColor Value);

    public static class PdfColors
    {
        public static PdfColor Black => new(XColors.Black);
        public static PdfColor Red => new(XColors.Red);
    }

    public struct PdfMatrix
    {
        internal XMatrix Value;

        public static PdfMatrix CreateTranslation(double x, double y) => new() { Value = new XMatrix(1, 0, 0, 1, x, y) };
        public void Invert() => Value.Invert();
        public void Translate(double x, double y) => Value.TranslatePrepend(x, y);
        public void Scale(double x, double y, double centerX, double centerY) => Value.ScaleAtPrepend(x, y, centerX, centerY);
    }

    public class PdfImage
    {
        internal XImage Image;

        public PdfSize Size => new(Image.PointWidth, Image.PointHeight);

        public static PdfImage Load(string path) => new() { Image = XImage.FromFile(path) };
    }

    public class PdfForm(XPdfForm form)
    {
        internal XPdfForm Form = form;
    }

    public class PdfFormattedText : IDisposable
    {
        internal readonly StringBuilder Text = new();

        public PdfTextAlignment TextAlignment { get; set; }
        public double MaxTextWidth { get; set; } = double.MaxValue;
        public PdfFont Font { get; set; } = new("Arial", 12);
        public PdfFontWeight FontWeight { get; set; }
        public PdfColor Color { get; set; } = PdfColors.Black;

        public PdfFormattedText Append(string text)
        {
            Text.Append(text);
            return this;
        }

        public void Clear() => Text.Clear();

        public void Dispose() { }
    }

    public abstract class PdfContentElement
    {
        internal abstract void Draw(XGraphics graphics, double pageHeight);

        // Draws the item's w x h box mapped by the PDF matrix (y up) onto PDFsharp's page (y down).
        internal static void Place(XGraphics graphics, double pageHeight, XImage item, XMatrix matrix, double w, double h)
        {
            var state = graphics.Save();
            graphics.MultiplyTransform(new XMatrix(1, 0, 0, -1, 0, h) * matrix * new XMatrix(1, 0, 0, -1, 0, pageHeight));
            graphics.DrawImage(item, 0, 0, w, h);
            graphics.Restore(state);
        }
    }

    internal class PdfDrawn(Action<XGraphics, double> draw) : PdfContentElement
    {
        internal override void Draw(XGraphics graphics, double pageHeight) => draw(graphics, pageHeight);
    }

    public class PdfContentElementCollection : List<PdfContentElement>
    {
        public PdfContentGroup AddGroup()
        {
            var group = new PdfContentGroup();
            Add(group);
            return group;
        }

        public PdfFormContent AddForm(PdfForm form)
        {
            var content = new PdfFormContent { Form = form };
            Add(content);
            return content;
        }
    }

    public class PdfContentGroup : PdfContentElement
    {
        public PdfContentElementCollection Elements { get; } = new();

        public void DrawImage(PdfImage image, PdfPoint position) =>
            DrawImage(image, PdfMatrix.CreateTranslation(position.X, position.Y), image.Size.Width, image.Size.Height);

        public void DrawImage(PdfImage image, PdfMatrix transform) => DrawImage(image, transform, 1, 1);

        private void DrawImage(PdfImage image, PdfMatrix transform, double w, double h) =>
            Elements.Add(new PdfDrawn((g, pageHeight) => Place(g, pageHeight, image.Image, transform.Value, w, h)));

        // The position is the bottom left of the text block; lines wrap at MaxTextWidth and align within it.
        public void DrawText(PdfFormattedText text, PdfPoint position)
        {
            var (content, font, color, alignment, width) = (text.Text.ToString(), text.Font, text.Color.Value, text.TextAlignment, text.MaxTextWidth);
            var bold = text.FontWeight == PdfFontWeight.Bold;
            Elements.Add(new PdfDrawn((g, pageHeight) =>
            {
                var xFont = new XFont(font.Family, font.Size, bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                var lines = new List<string>();
                foreach (var word in content.Split(' '))
                    if (lines.Count > 0 && g.MeasureString(lines[^1] + " " + word, xFont).Width <= width) lines[^1] += " " + word;
                    else lines.Add(word);
                var lineHeight = xFont.GetHeight();
                var top = pageHeight - position.Y - lines.Count * lineHeight;
                foreach (var line in lines)
                {
                    var x = alignment == PdfTextAlignment.Center ? position.X + (width - g.MeasureString(line, xFont).Width) / 2 : position.X;
                    g.DrawString(line, xFont, new XSolidBrush(color), x, top, XStringFormats.TopLeft);
                    top += lineHeight;
                }
            }));
        }

        internal override void Draw(XGraphics graphics, double pageHeight) => Elements.ForEach(e => e.Draw(graphics, pageHeight));
    }

    public class PdfFormContent : PdfContentElement
    {
        internal PdfForm Form;

        public PdfMatrix Transform { get; set; } = PdfMatrix.CreateTranslation(0, 0);

        internal override void Draw(XGraphics graphics, double pageHeight) =>
            Place(graphics, pageHeight, Form.Form, Transform.Value, Form.Form.PointWidth, Form.Form.PointHeight);
    }
}
