/*
 * Lays out a one-page A4 registration certificate with QuestPDF from a CertificateModel and three
 * image file paths supplied at construction. Compose sets the page size and margin, draws the
 * watermark as background, and hands the header, content and footer slots to three composer
 * methods that all read the same Model. The footer places a QR code that ZXing encodes from
 * BarcodeDetail and renders as SVG into a fixed square. Optional parts (second institution name,
 * conditions, QR code) appear only when their text is non-blank.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using ALVINEX.Models;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.Rendering;
using QuestPDF;
using QuestPDF.Drawing;
using QuestPDF.Elements;

namespace ALVINEX.Services;

public class CertificateDocument : IDocument
{
    /// <summary>
    /// Image file paths; only the watermark is drawn inside a try, while the logo and signature
    /// paths are used directly.
    /// </summary>
    private readonly string _watermarkPath;
    private readonly string _signaturePath;
    private readonly string _logoPath;
    public CertificateModel Model { get; }

    public CertificateDocument(CertificateModel model, string watermarkPath, string signaturePath, string logoPath)
    {
        Model = model;
        _watermarkPath = watermarkPath;
        _signaturePath = signaturePath;
        _logoPath = logoPath;
    }

    public DocumentMetadata GetMetadata() => DocumentMetadata.Default;
    
    /// <summary>
    /// Output is not PDF/A, and embedded images are compressed at medium quality.
    /// </summary>
    public DocumentSettings GetSettings() => new DocumentSettings
    {
        PdfA = false,
        ImageCompressionQuality = ImageCompressionQuality.Medium
    };
    
    public void Compose(IDocumentContainer container)
    {
        container.Page(page =>
        {
            page.Size(PageSizes.A4.Portrait());
            // The 22-point margin applies to all four sides of the A4 page.
            page.Margin(22, Unit.Point); 

            // Add watermark
            page.Background()
                .Element(d =>
                {
                    // The try covers only the image call inside this background callback, so a
                    // watermark failure leaves the background empty without affecting the other
                    // slots.
                    try
                    {
                        d.Image(_watermarkPath).FitArea();
                    }
                    catch (Exception)
                    {
                        // Silently fail if watermark image is not found
                    }
                });
            
            // QuestPDF stacks these three slots top to bottom, with the content slot taking the
            // space left between header and footer.
            page.Header().Element(ComposeHeader);
            page.Content().Element(ComposeMainContent);
            page.Footer().Element(ComposeFooter);
        });
    }

    void ComposeHeader(IContainer container)
    {
        container.Column(column =>
        {
            // Add serial number at the top
            column.Item().Row(row =>
            {
                // A null serial is replaced by an empty string, so the red serial row is still
                // added to the header.
                row.RelativeItem().AlignTop().AlignRight().Text(Model.SerialNo ?? "")
                    .FontSize(20)
                    .FontColor("#FF0000");
            });
            
            // Add logo in the middle
            column.Item().Row(row =>  
            {
                // The logo sits in a fixed 140-point-tall slot, and FitArea scales it down to fit
                // that slot.
                row.RelativeItem().AlignTop().AlignCenter()
                    .Height(140, Unit.Point).Image(_logoPath).FitArea();
            });

            // Height items with no content serve as fixed vertical spacers between the header
            // lines.
            column.Item().Height(20, Unit.Point);
            column.Item().AlignCenter().Text("HEALTH PROFESSIONS ACT:  CHAPTER 27:19").FontSize(10);
            column.Item().Height(10, Unit.Point);
            column.Item().AlignCenter().Text("Registration of Health Institution").FontSize(24);
            column.Item().Height(10, Unit.Point);
            // Two equal halves: the label is right-aligned and the number left-aligned, so they
            // meet at the page's centre line.
            column.Item().Row(row =>
            {
                row.RelativeItem().AlignRight().Text("CURRENT REG NO. ").FontSize(12);
                row.RelativeItem().AlignLeft().Text(Model.RegistrationNumber).FontSize(18).Bold();
                        
            });
           
           
            column.Item().Height(10, Unit.Point);
        });
    }
    
    void ComposeMainContent(IContainer container)
    {
        container.Column(column =>
        {
            // Institution name
            column.Item().AlignCenter().Text(Model.InstitutionName).FontSize(20).Bold();
            
            // Institution name 1 (if exists)
            if (!string.IsNullOrWhiteSpace(Model.InstitutionName1))
            {
                column.Item().AlignCenter().Text(Model.InstitutionName1).FontSize(18).Bold();
            }
            column.Item().Height(8, Unit.Point);
            
            // Address
            column.Item().AlignCenter().Text("Situated at").FontSize(12);
            column.Item().Height(5, Unit.Point);
            // Address must be set; its FullAddress and CityName print as two separate bold centred
            // lines.
            column.Item().AlignCenter().Text(Model.Address.FullAddress).FontSize(16).Bold();
            column.Item().AlignCenter().Text(Model.Address.CityName).FontSize(18).Bold();
              column.Item().Height(15, Unit.Point);
            
            // Conditions (if exist)
            if (!string.IsNullOrWhiteSpace(Model.Conditions))
            {
                // Inset 40 points on each side, with a 100-point label column and the conditions
                // text wrapping in the remaining width; the trailing spacer is added only together
                // with this row.
                column.Item().PaddingHorizontal(40).Row(row =>
                {
                    row.ConstantItem(100).Text("Conditions: ").FontSize(16);
                    row.RelativeItem().Text(Model.Conditions).FontSize(16);
                });
                column.Item().Height(15, Unit.Point);
            }
            
            // Practitioners
            column.Item().PaddingHorizontal(40).Row(row =>
            {
                // The label switches to plural only when there is more than one practitioner.
                var practitionerText = Model.Practitioners.Count > 1 ? "Practitioners: " : "Practitioner: ";
                row.ConstantItem(100).Text(practitionerText).FontSize(16);
                row.RelativeItem().Text(text =>
                {
                    if (Model.Practitioners.Count > 1)
                    {
                        // With several practitioners only those flagged PrimaryContact are listed,
                        // joined by ", "; for example, three practitioners with one primary
                        // contact show just that one name, and none flagged gives an empty span.
                        var primaryContactNames =  Model.Practitioners.Where(p => p.PrimaryContact).Select(p => p.NameWithProfession);
                        text.Span(string.Join(", ", primaryContactNames)).FontSize(16).Bold();
                    }   
                    else if (Model.Practitioners.Count == 1)
                    {
                        text.Span(Model.Practitioners[0].NameWithProfession).FontSize(16).Bold();
                    }
                    else
                    {
                        text.Span("None assigned").FontSize(16).Bold();
                    }
                });
            });
            column.Item().Height(12, Unit.Point);
        });
    }
    
    /// <summary>
    /// Draws nothing at all when BarcodeDetail is blank, leaving the right-hand footer cell empty.
    /// </summary>
    void ComposeQRCode(IContainer container)
    {
        // Skip QR code generation if no barcode detail
        if (string.IsNullOrWhiteSpace(Model.BarcodeDetail)) return;
        
        try 
        {
            container
                .Height(120).Width(120)
                .Svg(size => 
                {
                    QRCodeWriter writer = new QRCodeWriter();
                    // The size the Svg callback receives is cast to int, so within the 120 by 120
                    // box the code is requested at about 120 by 120.
                    BitMatrix bitMatrix = writer.encode(Model.BarcodeDetail, BarcodeFormat.QR_CODE, (int)size.Width, (int)size.Height);
                    SvgRenderer svgRenderer = new SvgRenderer();
                    // The renderer receives no extra options, and its SVG text is returned to
                    // QuestPDF for drawing.
                    var output = svgRenderer.Render(bitMatrix, BarcodeFormat.QR_CODE, null);
                    return output.Content;
                });
        }
        catch (Exception)
        {
            // If QR code generation fails, add placeholder text
            container.Background("#E0E0E0").AlignCenter().AlignMiddle()
                .Text("QR").FontSize(20);
        }
    }       
    
    void ComposeFooter(IContainer container)
    {
        container.Column(column =>
        {
            // Relative weights 3, 1 and 2 sum to 6, so the text column takes 3/6 of the row, a
            // blank gap 1/6 and the QR column 2/6.
            column.Item().PaddingHorizontal(40).Row(row =>
            {
                // Left column with date, signature and footer text  
                row.RelativeItem(3).Column(leftColumn =>
                {
                    // First row: date in left column
                    leftColumn.Item().Row(dateRow =>
                    {
                        dateRow.ConstantItem(150).Text("This certificate expires on: ").FontSize(12);
                        // In a .NET custom format "/" is the culture's date separator, so the
                        // two-digit day and month and four-digit year are joined by whatever
                        // separator the current culture uses.
                        dateRow.RelativeItem().Text(Model.ExpiryDate.ToString("dd/MM/yyyy")).FontSize(14).Bold();
                    });
                    leftColumn.Item().Height(5, Unit.Point);
                    // set issued date 
                    leftColumn.Item().Row(dateRow =>
                    {
                        dateRow.ConstantItem(50).Text("DATE: ").FontSize(12);
                        dateRow.RelativeItem().Text(Model.IssueDate.ToString("dd/MM/yyyy")).FontSize(14).Bold();
                    });
                    leftColumn.Item().Height(10, Unit.Point);
                    
                    // Second row: signature in left column
                    leftColumn.Item().Row(sigRow =>
                    {
                        sigRow.ConstantItem(150).AlignBottom().Text("SECRETARY-GENERAL:").FontSize(12);
                        // The signature fits into a 45-point-tall slot, bottom-aligned with its
                        // label so both share a baseline area.
                        sigRow.RelativeItem().AlignBottom().Height(45, Unit.Point).Image(_signaturePath).FitArea();
                    });
                });
                
                // An empty relative item of weight 1 only adds horizontal space between the text
                // and the QR code.
                row.RelativeItem();
                
                // Third row: QR code in right column
                row.RelativeItem(2).AlignRight().AlignBottom().Element(ComposeQRCode);
            });
            column.Item().Height(15, Unit.Point);
            
           
            // Footer text (full width)
            column.Item().AlignCenter().Text("Failure to display the certificate in a conspicuous position attracts a fine(Section 106(i) of Health Professions Act)").FontSize(8);
        });
    }
} 
