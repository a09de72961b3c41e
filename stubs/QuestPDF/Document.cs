// Stand-in for QuestPDF, written from the project's callers (Services/CertificateDocument.cs, AccountController):
// the document types and GeneratePdf, which lays each page out top to bottom (header, content, footer) through PDFsharp.
using PdfSharp.Drawing;
using QuestPDF.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace QuestPDF
{
    public static class GenerateExtensions
    {
        public static void GeneratePdf(this IDocument document, string filePath) => File.WriteAllBytes(filePath, document.GeneratePdf());

        /// <summary>
        /// Each Page call yields exactly one PDF page, and content past its bottom is not continued
        /// onto further pages, unlike QuestPDF, which paginates; GetMetadata and GetSettings are
        /// never called, so settings such as PDF/A are not applied.
        /// </summary>
        public static byte[] GeneratePdf(this IDocument document)
        {
            StubFonts.FontResolver.Use();
            var container = new DocumentContainer();
            document.Compose(container);
            using var pdf = new PdfSharp.Pdf.PdfDocument();
            foreach (var page in container.Pages)
            {
                var (width, height, margin) = (page.PageSize.Width, page.PageSize.Height, page.PageMargin);
                var target = pdf.AddPage();
                target.Width = XUnit.FromPoint(width);
                target.Height = XUnit.FromPoint(height);
                using var g = XGraphics.FromPdfPage(target);
                var area = new XSize(width - 2 * margin, height - 2 * margin);
                var top = page.HeaderSlot.Measure(area).Height;
                var bottom = page.FooterSlot.Measure(area).Height;
                page.BackgroundSlot.Draw(g, new XRect(0, 0, width, height));
                page.HeaderSlot.Draw(g, new XRect(margin, margin, area.Width, top));
                page.ContentSlot.Draw(g, new XRect(margin, margin + top, area.Width, area.Height - top - bottom));
                page.FooterSlot.Draw(g, new XRect(margin, height - margin - bottom, area.Width, bottom));
            }
            var stream = new MemoryStream();
            pdf.Save(stream, false);
            return stream.ToArray();
        }
    }

    internal class DocumentContainer : IDocumentContainer
    {
        internal readonly List<PageDescriptor> Pages = new();

        public void Page(Action<PageDescriptor> handler)
        {
            var page = new PageDescriptor();
            handler(page);
            Pages.Add(page);
        }
    }
}

namespace QuestPDF.Infrastructure
{
    public interface IDocument
    {
        DocumentMetadata GetMetadata();
        DocumentSettings GetSettings();
        void Compose(IDocumentContainer container);
    }

    public interface IDocumentContainer
    {
        void Page(Action<PageDescriptor> handler);
    }

    public interface IContainer { }

    public enum Unit { Point }

    public record struct Size(float Width, float Height);

    public record PageSize(float Width, float Height)
    {
        public PageSize Portrait() => new(Math.Min(Width, Height), Math.Max(Width, Height));
    }
}

namespace QuestPDF.Drawing
{
    public enum ImageCompressionQuality { Medium }

    public class DocumentMetadata
    {
        public static DocumentMetadata Default => new();
    }

    public class DocumentSettings
    {
        public bool PdfA { get; set; }
        public ImageCompressionQuality ImageCompressionQuality { get; set; }
    }
}

namespace QuestPDF.Helpers
{
    public static class PageSizes
    {
        public static PageSize A4 => new(595.28f, 841.89f);
    }

    public static class Colors { }
}
