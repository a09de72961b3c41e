// Stand-in for GemBox.Pdf, written from the project's callers (CertificationController.Print, PdfDocumentExtension).
// A document of pages whose drawn content is rendered through PDFsharp when it is saved.
using GemBox.Pdf.Content;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;

namespace GemBox.Pdf
{
    public static class ComponentInfo
    {
        public static void SetLicense(string serialKey) { }
    }

    public record struct PdfPoint(double X, double Y);

    public record struct PdfSize(double Width, double Height);

    public record struct PdfRectangle(double Left, double Bottom, double Width, double Height)
    {
        public double Top => Bottom + Height;
    }

    public class PdfDocument : IDisposable
    {
        internal byte[] Data;

        public PdfDocument() => Pages = new PdfPages(this);

        public PdfPages Pages { get; }

        public static PdfDocument Load(Stream stream)
        {
            var buffer = new MemoryStream();
            if (stream.CanSeek) stream.Position = 0;
            stream.CopyTo(buffer);
            var document = new PdfDocument { Data = buffer.ToArray() };
            foreach (var page in PdfReader.Open(new MemoryStream(document.Data), PdfDocumentOpenMode.Import).Pages)
                document.Pages.Add().Size = new PdfSize(page.Width.Point, page.Height.Point);
            return document;
        }

        /// <summary>
        /// Only what was drawn into each page's Content is written, so a loaded document's original
        /// page content is lost here, whereas GemBox.Pdf keeps it when saving.
        /// </summary>
        public void Save(string path)
        {
            StubFonts.FontResolver.Use();
            using var output = new PdfSharp.Pdf.PdfDocument();
            foreach (var page in Pages)
            {
                var target = output.AddPage();
                target.Width = XUnit.FromPoint(page.Size.Width);
                target.Height = XUnit.FromPoint(page.Size.Height);
                using var graphics = XGraphics.FromPdfPage(target);
                page.Content.Draw(graphics, page.Size.Height);
            }
            output.Save(path);
        }

        public void Dispose() { }
    }

    public class PdfPages(PdfDocument document) : List<PdfPage>
    {
        public PdfPage Add()
        {
            var page = new PdfPage { Document = document };
            Add(page);
            return page;
        }
    }

    public class PdfPage
    {
        internal PdfDocument Document;

        public PdfSize Size { get; internal set; } = new(595.28, 841.89);
        public PdfRectangle CropBox => new(0, 0, Size.Width, Size.Height);
        public PdfMatrix Transform => PdfMatrix.CreateTranslation(0, 0);
        public PdfContentGroup Content { get; } = new();

        public PdfForm ConvertToForm(PdfDocument destination)
        {
            var form = XPdfForm.FromStream(new MemoryStream(Document.Data));
            form.PageIndex = Document.Pages.IndexOf(this);
            return new PdfForm(form);
        }
    }
}
