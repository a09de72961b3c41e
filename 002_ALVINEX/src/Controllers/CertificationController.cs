/*
 * An authorized MVC controller that lists certificate approvals, saves certificate conditions,
 * shows certificate detail and edit views, and renders a one-page certificate PDF with GemBox.
 * Staff and practitioners are told apart by comparing the session's role id with the configured
 * practitioner role. The list actions redirect each role to its own list, and IsOthersInstitution
 * stops a practitioner from saving or printing for an institution outside their approvals. Print
 * generates a serial number, loads certificate, address and practitioner data, and draws text, a
 * watermark, images and a QR barcode onto the page. It saves the file under wwwroot/Certificates,
 * named by registration number, updates the status and can mail practitioners and notify staff.
 * Download runs Print without notifications and then checks that the file exists.
 */
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Config;
using TALTETRA.Security;
using GemBox.Document;
using GemBox.Pdf;
using GemBox.Pdf.Content;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MailCommunication;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Linq.Expressions;

namespace ALVINEX.Controllers
{
    /// <summary>
    /// Applies to every action, so only authenticated users get in; role distinctions are made
    /// inside the actions themselves.
    /// </summary>
    [Authorize]
    public class CertificationController : Controller
    {
        /// <summary>
        /// _user turns the current HttpContext from _httpContext into a LoginSession; every role
        /// and identity check below goes through it via LoggedInUser.
        /// </summary>
        private readonly ILoginSessionBL _user;
        private readonly IAppConfig _config;
        private readonly ICertificateBL _certification;
        private readonly IMailService _mail;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<CertificationController> _logger;
        private readonly IAddressBL _certaddress;
        private readonly IPractitionerBL _practitioner;
        private readonly TALTETRA.Notify.Interfaces.IStaffNotifyBL _staffNotify;

        private readonly TALTETRA.Survey.Interfaces.ISurveyBl _survey;
        public CertificationController(ILoginSessionBL user,
            IAppConfig config,
            IHttpContextAccessor httpContext,
            ICertificateBL certification,
            IMailService mail, ILogger<CertificationController> logger,
            IAddressBL instaddress,
            IPractitionerBL practitioner,
            TALTETRA.Notify.Interfaces.IStaffNotifyBL staffNotify,
            TALTETRA.Survey.Interfaces.ISurveyBl survey)
        {
            _mail = mail;
            _user = user;
            _config = config;
            _certification = certification;
            _httpContext = httpContext;
            _logger = logger;
            _certaddress = instaddress;
            _practitioner = practitioner;
            _staffNotify = staffNotify;
            _survey = survey;
        }
        [HttpGet]
        public async Task<IActionResult> CertificationList()
        {
            // Practitioners are sent to their filtered list and everyone else sees all approvals;
            // PracCertificationList does the opposite check, so neither role is redirected twice.
            if (_config.Security.Role.Practitioner == LoggedInUser.RoleId)
            {
                return RedirectToAction(nameof(PracCertificationList));
            }

            var results = await _certification.GetAllApprovals();

            return View(results);
        }

        [HttpGet]
        public async Task<IActionResult> PracCertificationList()
        {
            if (_config.Security.Role.Practitioner != LoggedInUser.RoleId)
            {
                return RedirectToAction(nameof(CertificationList));
            }

            // Filters approvals by the session's PersonId; IsOthersInstitution uses the same query
            // to decide ownership.
            var results = await _certification.GetAllApprovalsByPractitioner(LoggedInUser.PersonId);

            return View(results);
        }

        [HttpPost]
        public async Task<IActionResult> SetCertificateConditions(string input)
        {
            try
            {
                // The certificate arrives as a JSON string in a form field; malformed JSON throws
                // and is caught below, while the literal null deserializes to null and takes the
                // failure reply.
                TALTETRA.Certificate data = JsonConvert.DeserializeObject<TALTETRA.Certificate>(input);

                // For non-practitioners IsOthersInstitution is false, so they can save conditions
                // for any institution; a practitioner can only save for an institution in their
                // own approvals.
                if (data is not null && !await IsOthersInstitution(data.InstitutionId))
                {
                    // CreatedBy is overwritten with the session's email, so any value sent by the
                    // client is discarded.
                    data.CreatedBy = LoggedInUser.EmailAddress;
                    var cert = await _certification.Save(data);

                    // Save's return value decides the reply: greater than zero is success, and
                    // zero or negative reports UpdateFailed.
                    return this.Json(new TALTETRA.Common.JsonFeedback()
                    {
                        Message = cert > 0 ? SystemMessages.Message.UpdateSuccessful : SystemMessages.Message.UpdateFailed,
                        Success = cert > 0
                    });
                }
                return Json(new JsonFeedback
                {
                    Message = SystemMessages.Message.UpdateFailed,
                    Success = false
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
                return Json(new JsonFeedback
                {
                    Message = SystemMessages.Message.ErrorMessage,
                    Success = false
                });
            }
        }

        [HttpGet]
        public async Task<IActionResult> CertificateDetail(string id)
        {
            // The same number is used as the institution id for the certificate, the practitioner
            // in charge and the physical address; a non-numeric id makes int.Parse throw before
            // any lookup.
            var institutionId = int.Parse(id);
            var certificate = await _certification.GetById(institutionId);
            var practitioner = await _practitioner.GetPractitionerInCharge(institutionId);
            Address physicalAddress = await _certaddress.GetPhysicalAddress(institutionId);

            return View(new TALTETRA.Models.CertificateModel
            {
                Certificate = certificate,
                Address = physicalAddress,
                Practitioner = practitioner
            });
        }

        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // A non-numeric id throws here and ends in the catch block, which redirects to the
                // list.
                var institutionId = int.Parse(id);
                var institution = await _certification.GetById(institutionId);

                // An InstitutionId of zero or less is treated as not found and sends the user back
                // to the list instead of rendering an empty form.
                if (institution.InstitutionId <= 0)
                {
                    return RedirectToAction("certificationlist", "certification");
                }
                return View(institution);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, "CertificationController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("certificationlist", "certification");
            }
        }

        [HttpPost]
        public async Task<IActionResult> Download(int institutionId)
        {
            // Print rewrites the PDF without notifications and its JSON reply is ignored; the
            // file-existence check below alone decides what Download returns.
            await this.Print(institutionId, false);

            var inst = await _certification.GetById(institutionId);
            // The name must match the one Print builds when saving, registration number plus
            // ".pdf", or the check below will look for a different file.
            var filename = inst.Institution.RegistrationNumber + ".pdf";
            var folder = "Certificates";
            var virtual_path = $"/{folder}/{filename}";
            // The physical path under the working directory's wwwroot is checked, while the client
            // receives virtual_path in ActionPath.
            var path = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", folder, filename);

            if (System.IO.File.Exists(path))
            {
                return this.Json(new TALTETRA.Common.JsonFeedback()
                {
                    ActionPath = virtual_path,
                    Message = "Certificate downloading",
                    Success = true
                });
            }
            return this.Json(new TALTETRA.Common.JsonFeedback()
            {
                ActionPath = string.Empty,
                Message = "Certificate does not exist",
                Success = false
            });
        }

        [HttpGet]
        public async Task<IActionResult> TestPrint(int id)
        {
            // GET entry point that returns Print's JSON reply with notifications turned off;
            // status and serial-number updates still happen.
            return await this.Print(id, false);
        }

        [HttpPost]
        public async Task<IActionResult> Print(int institutionId, bool sendNotification = true)
        {
            // The ownership check comes before every side effect, so a blocked practitioner causes
            // no serial number, file or status change.
            if (await IsOthersInstitution(institutionId))
            {
                return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
            }

            // Both GemBox components are licensed here because the page is built with GemBox.Pdf
            // and the QR barcode with GemBox.Document.
            GemBox.Pdf.ComponentInfo.SetLicense("FREE-LIMITED-KEY");
            GemBox.Document.ComponentInfo.SetLicense("FREE-LIMITED-KEY");

            // The serial number is generated before GetById so that the reloaded certificate
            // already carries the SerialNo drawn at the top of the page.
            var result = await _certification.GenerateSerialNumber(institutionId, LoggedInUser.EmailAddress);

            var _certResult = await _certification.GetById(institutionId);
            var _addressResult = await _certaddress.GetPhysicalAddress(institutionId);
            var _practitionerResult = await _practitioner.GetPractitionerInCharge(institutionId);
            var _text = "";

            using var document = new GemBox.Pdf.PdfDocument();
            // A fixed en-US TextInfo makes the QR payload's title casing independent of the server
            // culture.
            TextInfo barcodeTI = new CultureInfo("en-US", false).TextInfo;
            var current = DateTime.Today;
            // Expiry is the last day of the current year: for any day in year Y, January 1 of Y+1
            // minus one day gives December 31 of Y.
            var CertificateExpireDate = new DateTime(current.Year + 1, 1, 1).AddDays(-1);

            #region Create a page and draw PDF objects into it

            // PDF coordinates start at the bottom-left, so y begins at the page height (the top
            // edge) and is later used to place the barcode from the top.
            var page = document.Pages.Add();
            var x = 50;
            var y = page.Size.Height;

            using (var formattedText = new PdfFormattedText())
            {
                page.Content.DrawText(formattedText, new PdfPoint(x, y - 50));

                #region Draw an watermark

                var wmFilePath = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "assets", "Watermark.png");
                var watermarkImage = PdfImage.Load(wmFilePath);
                // The page transform is inverted, moved to the page centre and scaled by the
                // smaller crop-box side around the image's own centre (0.5, 0.5). The watermark
                // therefore becomes a centred square; a 600 by 800 crop box gives a 600-point
                // square.
                var pdfWatermarkImagePageContents = page.Transform;
                pdfWatermarkImagePageContents.Invert();
                var pdfPageSize = page.Size;
                pdfWatermarkImagePageContents.Translate((pdfPageSize.Width - 1) / 2, (pdfPageSize.Height - 1) / 2);
                var pdfPageCropBox = page.CropBox;
                var dim = Math.Min(pdfPageCropBox.Width, pdfPageCropBox.Height);
                pdfWatermarkImagePageContents.Scale(dim, dim, 0.5, 0.5);
                page.Content.DrawImage(watermarkImage, pdfWatermarkImagePageContents);
                #endregion

                // Comes from the certificate reloaded after GenerateSerialNumber, so the new
                // serial number is printed.
                var serialNumber = _certResult.SerialNo;
                // Each text block below sets alignment, width and font, appends its text, draws at
                // a fixed point and clears, so one PdfFormattedText is reused for the whole page.
                formattedText.TextAlignment = PdfTextAlignment.Center;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 20);
                formattedText.Color = PdfColors.Red;
                formattedText.Append(serialNumber);
                page.Content.DrawText(formattedText, new PdfPoint(220, 740));
                formattedText.Clear();

                formattedText.TextAlignment = PdfTextAlignment.Center;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 10);
                formattedText.Color = PdfColors.Black;
                formattedText.Append("HEALTH PROFESSIONS ACT:  CHAPTER 27:19");
                page.Content.DrawText(formattedText, new PdfPoint(0, 620));
                formattedText.Clear();


                formattedText.TextAlignment = PdfTextAlignment.Center;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 24);
                formattedText.Append("Registration of Health Institution");
                page.Content.DrawText(formattedText, new PdfPoint(10, 580));
                formattedText.Clear();

                _text = "CURRENT REG NO. ";
                formattedText.TextAlignment = PdfTextAlignment.Center;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 10);
                formattedText.Append(_text);
                // The negative x with centred alignment in a 600-point box moves this label left
                // so it sits before the registration number drawn at y 550 on the same line.
                page.Content.DrawText(formattedText, new PdfPoint(-40, 550));
                formattedText.Clear();

                _text = _certResult.Institution.RegistrationNumber;
                formattedText.TextAlignment = PdfTextAlignment.Center;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 18);
                formattedText.FontWeight = PdfFontWeight.Bold;
                formattedText.Append(_text);
                page.Content.DrawText(formattedText, new PdfPoint(50, 550));
                formattedText.Clear();

                _text = _certResult.Institution.InstitutionName;
                formattedText.TextAlignment = PdfTextAlignment.Center;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 20);
                formattedText.FontWeight = PdfFontWeight.Bold;
                formattedText.Append(_text);
                page.Content.DrawText(formattedText, new PdfPoint(10, 510));
                formattedText.Clear();

                // The second name line is drawn only when InstitutionName1 is non-null; "Situated
                // at" stays at y 460 either way.
                if(_certResult.Institution.InstitutionName1 != null)
                {
                    _text = _certResult.Institution.InstitutionName1;
                    formattedText.TextAlignment = PdfTextAlignment.Center;
                    formattedText.MaxTextWidth = 600;
                    formattedText.Font = new PdfFont("Arial", 18);
                    formattedText.FontWeight = PdfFontWeight.Bold;
                    formattedText.Append(_text);
                    page.Content.DrawText(formattedText, new PdfPoint(10, 480));
                    formattedText.Clear();
                }
                

                _text = "Situated at";
                formattedText.TextAlignment = PdfTextAlignment.Center;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 12);
                formattedText.Append(_text);
                page.Content.DrawText(formattedText, new PdfPoint(10, 460));
                formattedText.Clear();

                // Four address lines are joined with single spaces; a null line becomes an empty
                // string in C# concatenation, leaving doubled spaces rather than failing.
                var address = _addressResult.AddressLine1 + " " + _addressResult.AddressLine2 + " " + _addressResult.AddressLine3 + " " + _addressResult.AddressLine4;
                _text = address;
                formattedText.TextAlignment = PdfTextAlignment.Center;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 16);
                formattedText.FontWeight = PdfFontWeight.Bold;
                formattedText.Append(_text);
                page.Content.DrawText(formattedText, new PdfPoint(10, 420));
                formattedText.Clear();

                _text = _addressResult.City.CityName;
                formattedText.TextAlignment = PdfTextAlignment.Center;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 18);
                formattedText.FontWeight = PdfFontWeight.Bold;
                formattedText.Append(_text);
                page.Content.DrawText(formattedText, new PdfPoint(10, 400));
                formattedText.Clear();

               
                // Line breaks become commas and carriage returns are dropped. "A\r\n\r\nB\n"
                // becomes "A,,B,", then the comma collapse gives "A,B," and trimming gives "A,B".
                var getConditions = _certResult?.Conditions?.Replace("\n", ",").Replace("\r", "");
               
                // Input made only of spaces or line breaks ends up as an empty string through one
                // of these branches, so no conditions block is drawn.
                var hasConditions = !string.IsNullOrWhiteSpace(getConditions);
                var hasRawConditions = !string.IsNullOrEmpty(_certResult?.Conditions);
                if (hasConditions)
                {
                    getConditions = Regex.Replace(getConditions, @",+", ",").Trim(new char[] { ',', ' ' });
                }
                else if (hasRawConditions)
                {
                    getConditions = _certResult.Conditions?.Trim();
                }


                // Base heights with layout tweaks
                double baseLabelY = 350;
                double labelX = 100;
                double valueX = 170;
                double practitionerLabelX = 100;
                double practitionerValueX = 170;

                // Conditions longer than 70 characters raise the label 6 points above the value.
                // The practitioner block then starts 30 points below y 350 with no conditions, 60
                // with short conditions and 90 with long ones; 90 characters of conditions put it
                // at 260.
                var conditionLength = getConditions?.Length ?? 0;
                var isLongCondition = conditionLength > 70;
                double verticalOffset = isLongCondition ? 6 : 0;

                if (!string.IsNullOrEmpty(getConditions))
                {
                    // Label
                    formattedText.TextAlignment = PdfTextAlignment.Left;
                    formattedText.MaxTextWidth = 120;
                    formattedText.Font = new PdfFont("Arial", 10);
                    formattedText.Append("Conditions:");
                    page.Content.DrawText(formattedText, new PdfPoint(labelX, baseLabelY + verticalOffset));
                    formattedText.Clear();

                    // Value
                    formattedText.TextAlignment = PdfTextAlignment.Left;
                    formattedText.MaxTextWidth = 350;
                    formattedText.Font = new PdfFont("Arial", 10);
                    formattedText.Append(getConditions);
                    page.Content.DrawText(formattedText, new PdfPoint(valueX, baseLabelY));
                    formattedText.Clear();
                }

                // Recompute next block height
                double practitionerBaseY = string.IsNullOrEmpty(getConditions) ? baseLabelY - 30 : baseLabelY - (isLongCondition ? 90 : 60);

                // Practitioners
                var practitioners = await _practitioner.GetAllByInstitutionId(institutionId);
                // Only practitioners flagged as primary contact are listed; with more than one the
                // label becomes "Practitioners:".
                var pracInChr = practitioners.Where(p => p.PrimaryContact).ToList();
                string text = "";
                string practitionerLabel = pracInChr.Count > 1 ? "Practitioners:" : "Practitioner:";

                if (pracInChr.Count == 0)
                {
                    text = $"{_certResult.Practitioner.FirstName} {_certResult.Practitioner.LastName}";
                    _text = _certResult.Practitioner.Trade.ProfessionName;
                }
                else
                {
                    // Each name carries its profession in parentheses; a null Trade leaves empty
                    // parentheses rather than throwing.
                    var practitionerNames = pracInChr.Select(p => $"{p.FirstName} {p.LastName} ({p.Trade?.ProfessionName})");
                    text = string.Join(", ", practitionerNames);
                }

                // Lines are estimated at 80 characters each to lift the label for wrapped names.
                // 170 characters gives ceil(2.125) = 3 lines, so the label rises (3 - 1) * 6 = 12
                // points above the value's start.
                int charsPerLine = 80;
                var textLength = text?.Length ?? 0;
                int estimatedLines = (int)Math.Ceiling((double)textLength / charsPerLine);
                double additionalVerticalOffset = estimatedLines > 1 ? (estimatedLines - 1) * 6 : 0;

                formattedText.TextAlignment = PdfTextAlignment.Left;
                formattedText.MaxTextWidth = 120;
                formattedText.Font = new PdfFont("Arial", 10);
                formattedText.Append(practitionerLabel);
                page.Content.DrawText(formattedText, new PdfPoint(practitionerLabelX, practitionerBaseY + additionalVerticalOffset));
                formattedText.Clear();

                // Alignment and font carry over from the label block; only the width grows to 350
                // and the weight becomes bold.
                formattedText.MaxTextWidth = 350;
                formattedText.FontWeight = PdfFontWeight.Bold;
                formattedText.Append(text);
                page.Content.DrawText(formattedText, new PdfPoint(practitionerValueX, practitionerBaseY));
                formattedText.Clear();


                if (pracInChr.Count == 0)
                {
                    // _text still holds the profession set in the fallback branch, since nothing
                    // has overwritten it since then.
                    formattedText.Append(_text);
                    formattedText.FontWeight = PdfFontWeight.Bold;
                    page.Content.DrawText(formattedText, new PdfPoint(practitionerValueX, practitionerBaseY - 20));
                    formattedText.Clear();
                }

                var dateText = "";
                // The expiry line is fixed at y 170 however far down the conditions and
                // practitioner blocks reach.
                double valueY = 170;
                dateText = $"This certificate expires on: ";
                formattedText.TextAlignment = PdfTextAlignment.Left;
                formattedText.MaxTextWidth = 150;
                formattedText.Font = new PdfFont("Arial", 12);
                formattedText.Append(dateText);
                page.Content.DrawText(formattedText, new PdfPoint(100, valueY));
                formattedText.Clear();

                // In a .NET custom format "/" is the current culture's date separator, so the
                // printed separator follows the server culture; the issue date below does the
                // same.
                dateText = CertificateExpireDate.ToString("dd/MM/yyyy");
                formattedText.TextAlignment = PdfTextAlignment.Left;
                formattedText.MaxTextWidth = 150;
                formattedText.Font = new PdfFont("Arial", 14);
                formattedText.FontWeight = PdfFontWeight.Bold;
                formattedText.Append(dateText);
                page.Content.DrawText(formattedText, new PdfPoint(250, valueY));
                formattedText.Clear();


                _text = "DATE:  ";
                formattedText.TextAlignment = PdfTextAlignment.Left;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 12);
                formattedText.Append(_text);
                page.Content.DrawText(formattedText, new PdfPoint(100, 120));
                formattedText.Clear();

                // The issue date uses DateTime.Now while expiry uses DateTime.Today; both give the
                // same calendar day for the dd/MM/yyyy text.
                var datestring = DateTime.Now.ToString("dd/MM/yyyy");
                _text = datestring;
                formattedText.TextAlignment = PdfTextAlignment.Left;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 14);
                formattedText.FontWeight = PdfFontWeight.Bold;
                formattedText.Append(_text);
                page.Content.DrawText(formattedText, new PdfPoint(150, 120));
                formattedText.Clear();

                _text = "SECRETARY-GENERAL: _____________________";
                formattedText.TextAlignment = PdfTextAlignment.Left;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 12);
                formattedText.Append(_text);
                page.Content.DrawText(formattedText, new PdfPoint(100, 70));
                formattedText.Clear();

                _text = "Failure to display the certificate in a conspicuous position attracts a fine(Section 106(i) of Health Professions Act)";
                formattedText.TextAlignment = PdfTextAlignment.Center;
                formattedText.MaxTextWidth = 600;
                formattedText.Font = new PdfFont("Arial", 9);
                formattedText.Append(_text);
                // The last block is not cleared, which does not matter because the using block
                // disposes formattedText right after.
                page.Content.DrawText(formattedText, new PdfPoint(10, 25));

                #endregion
            }

            #region Draw Image in the pdf

            var signFile = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "assets", "signature.png");
            var signature = PdfImage.Load(signFile);
            double signatureXPos = 250;
            // Placed from the crop-box top, so the signature's top edge sits 680 points below the
            // top of the page whatever its height.
            var signatureYpos = page.CropBox.Top - 680 - signature.Size.Height;
            page.Content.DrawImage(signature, new PdfPoint(signatureXPos, signatureYpos));

            var logoFile = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "assets", "logo.png");
            var logo = PdfImage.Load(logoFile);
            double logoXPos = 130;
            var logoYpos = page.CropBox.Top-120 - signature.Size.Height;
            page.Content.DrawImage(logo, new PdfPoint(logoXPos, logoYpos));
            #endregion


            #region create barcode and put on page                        
            // The QR payload has four groups separated by "|": name and registration number,
            // practitioner name and profession, address lines, and status. Fields within a group
            // are joined by "-".
            var qrContent = _certResult.Institution.InstitutionName + "-" + _certResult.Institution.RegistrationNumber + "|";
            qrContent = qrContent + _certResult.Practitioner.FirstName + "-" + _certResult.Practitioner.LastName + "-" + _certResult.Practitioner.Trade.ProfessionName + "|";
            qrContent = qrContent + _addressResult.AddressLine1 + "-" + _addressResult.AddressLine2 + "-" + _addressResult.AddressLine3 + "-" + _addressResult.AddressLine4 + "|";
            qrContent = qrContent + _certResult.Institution.Status.StatusName;

            // Title-casing and then removing spaces turns "city health clinic" into
            // "CityHealthClinic", making the payload shorter before it is encoded.
            var barcode = CreateBarcode(barcodeTI.ToTitleCase(qrContent).Replace(" ", string.Empty));
            using var stream = new System.IO.MemoryStream();
            // The barcode text box is saved as a one-page PDF in memory and loaded back with
            // GemBox.Pdf. The stream and barcodePdf are using declarations, so both stay open
            // until the method ends.
            barcode.FormatDrawing().Save(stream, GemBox.Document.SaveOptions.PdfDefault);
            var barcodeX = 350;
            using var barcodePdf = PdfDocument.Load(stream);
            // Page 0 of the barcode PDF is placed at x 400 (50 + 350), with y measured down from
            // the page top by the barcode's height plus 609.5.
            document.AppendPage(barcodePdf, 0, 0, new PdfPoint(x + barcodeX, y - barcode.Layout.Size.Height - 609.5));

            #endregion

            // Reprinting for the same registration number overwrites the earlier file, which is
            // the file Download later finds.
            var filename = _certResult.Institution.RegistrationNumber + ".pdf";
            var path = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "Certificates", filename);
            document.Save(path);
            var folder = "Certificates";
            var virtual_path = $"/{folder}/{filename}";

            #region Notifications

            // The status update runs on every successful print, including Download and TestPrint,
            // because it sits outside the sendNotification check.
            var expResult = await _certification.UpdateStatus(institutionId, LoggedInUser.EmailAddress);

            // Mail and notification failures are logged and swallowed so the caller still gets the
            // download link for the saved file.
            try
            {
                if (sendNotification)
                {
                    var practitioners = await _practitioner.GetAllByInstitutionId(institutionId);

                    var pracEmails = new List<MailCommunication.MailAddress>();
                    foreach (var item in practitioners)
                    {
                        // Practitioners without an email are skipped, so the recipient list can be
                        // empty.
                        if (!string.IsNullOrEmpty(item.PracEmail))
                        {
                            pracEmails.Add(new MailCommunication.MailAddress()
                            {
                                EmailAddress = item.PracEmail,
                                DisplayName = $"{item.FirstName + " " + item.LastName}"
                            });
                        }
                    }
                    var mailId = _config.MailKey.CertificateSaved;

                    // Positional data for the mail template named by mailId: the institution name
                    // twice and a link to this institution's detail page. The same array is reused
                    // for the staff notification.
                    var data = new object[]
                    {
                        _certResult.Institution.InstitutionName,
                        _certResult.Institution.InstitutionName,
                        $"{BaseUrl}/certificatedetail/{institutionId}"
                    };

                    var mailRequest = new MailRequest()
                    {
                        MailId = mailId,
                        ToEmail = pracEmails,
                        Data = data
                    };

                    await _mail.SendEmail(mailRequest);

                    // Users in the configured secretary-general role are notified with the same
                    // mail key and data as the practitioners.
                    await _staffNotify.SendStaffNotification(_config.Security.Role.SecretaryGeneral, mailId, data);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, "AccountController");
            }

            #endregion

            // The message is HTML containing a link with id certdownload that opens virtual_path
            // in a new tab.
            return this.Json(new JsonFeedback
            {
                Message = string.Format(@"{0}.<br/><br/> Click <a href='{1}' id='certdownload'  target='_blank'>here</a> to download the file.", SystemMessages.Message.DownloadingComplete, virtual_path),
                Success = true
            });
        }

        /// <summary>
        /// Builds a GemBox.Document model holding one paragraph with a DISPLAYBARCODE field whose
        /// code is followed by the " QR" type. The field sits in an inline text box with no margins
        /// that resizes to fit. Paginating with UpdateTextBoxHeights fills in the measured layout
        /// height that Print uses to place the barcode.
        /// </summary>
        private static TextBox CreateBarcode(string qrCode)
        {
            var document = new DocumentModel();

            // Zero paragraph spacing and single line spacing keep the measured box height close to
            // the barcode's own height.
            document.DefaultParagraphFormat.SpaceAfter = 0; // No space after a paragraph.
            document.DefaultParagraphFormat.LineSpacing = 1;

            var paragraph = new Paragraph(document, new Inline[]
            {
                new Field(document, FieldType.DisplayBarcode, qrCode + " QR")
            });

            var textbox = new TextBox(document, Layout.Inline(0, 0, GemBox.Document.LengthUnit.Point), paragraph);
            document.Sections.Add(new Section(document, new Paragraph(document, textbox)));

            textbox.TextBoxFormat.InternalMargin = new Padding(0);
            textbox.TextBoxFormat.AutoFit = TextAutoFit.ResizeShapeToFitText;

            // To get actual height, we need to paginate the document first.
            document.GetPaginator(new PaginatorOptions() { UpdateTextBoxHeights = true });

            var width = textbox.Layout.Size.Height;
            var height = textbox.Layout.Size.Height;
            textbox.Layout.Size = new Size(width, height);

            return textbox;
        }

        /// <summary>
        /// Returns true only for a practitioner whose approvals contain no entry for the
        /// institution; any other role always gets false. It queries all of the practitioner's
        /// approvals on each call.
        /// </summary>
        private async Task<bool> IsOthersInstitution(int institutionId) => _config.Security.Role.Practitioner == LoggedInUser.RoleId && !(await _certification.GetAllApprovalsByPractitioner(LoggedInUser.PersonId)).Any(c => c.InstitutionId == institutionId);

        /// <summary>
        /// The session is looked up again from the current HttpContext on every access, so Print
        /// fetches it several times for the email, role and person id.
        /// </summary>
        private LoginSession LoggedInUser
        {
            get
            {
                return _user.GetUser(_httpContext.HttpContext);
            }
        }
        /// <summary>
        /// Combines the request's scheme, host and path base with "/certification"; Print appends
        /// "/certificatedetail/{id}" to link mail readers to the detail action.
        /// </summary>
        private string BaseUrl
        {
            get
            {
                return $"{Request.Scheme}://{Request.Host}{Request.PathBase}/certification";
            }
        }
    }
}
