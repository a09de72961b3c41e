/*
 * Places one page of a PDF onto a page of another PDF as a positioned form.
 */
using GemBox.Pdf;
using GemBox.Pdf.Content;

namespace ALVINEX.Controllers {
    public static class PdfDocumentExtension {
        /// <summary>
        /// The source page becomes a form owned by destination and is added in a new content group
        /// on the target page. It is then translated so its bottom-left lands at
        /// destinationBottomLeft; for example, (0, 400) moves it up 400 units. The form is returned
        /// so the caller can adjust it further.
        /// </summary>
        public static PdfFormContent AppendPage(this PdfDocument destination, PdfDocument source, int sourcePageIndex, int destinationPageIndex, PdfPoint destinationBottomLeft) {
            var sourcePage = source.Pages[sourcePageIndex];

            var sourcePageForm = sourcePage.ConvertToForm(destination);

            var destinationPage = destination.Pages[destinationPageIndex];
            PdfContentGroup destinationPageContentGroup = (PdfContentGroup) destinationPage.Content;
            var formGroupContentElement = destinationPageContentGroup.Elements.AddGroup();
            PdfFormContent addedPdfFormContentElement = formGroupContentElement.Elements.AddForm(sourcePageForm);

            addedPdfFormContentElement.Transform =
                GemBox.Pdf.Content.PdfMatrix.CreateTranslation(
                    destinationBottomLeft.X, destinationBottomLeft.Y);

            return addedPdfFormContentElement;
        }
    }
}
