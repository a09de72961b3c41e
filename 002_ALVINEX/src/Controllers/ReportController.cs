/*
 * An ASP.NET Core MVC controller that turns report queries into downloadable Excel files for
 * authenticated users. Each report has a GET action that fills ViewBag drop-down lists and returns
 * its view, and a POST action that normalizes the posted filters, asks IReportBL for a DataTable
 * and passes it to DownloadReport. DownloadReport writes the table to a new .xlsx file under the
 * configured report folder and returns a site-relative link. The POST action then answers with a
 * JsonFeedback carrying that link, or a no-records message when the table is empty. Any exception
 * in a POST action is logged and turned into a generic error JsonFeedback, so the client always
 * receives JSON.
 */
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Config;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Configuration;
using System.Data;
using System.IO;

namespace ALVINEX.Controllers
{
    /// <summary>
    /// With no policy named, every action here, GET and POST alike, requires an authenticated user
    /// under the default authorization policy.
    /// </summary>
    [Authorize]
    public class ReportController : Controller
    {
        private readonly ILogger<HomeController> _logger;
        private readonly IRegistrationStatusBL _status;
        private readonly IInstitutionTypeBL _instType;
        private readonly IReportBL _report;
        private readonly IProvinceBL _province;
        private readonly ICityBL _city;
        private readonly IInvoiceStatusBL _invoiceStatus;
        /// <summary>
        /// _config supplies the country whose provinces and cities fill the drop-downs, and the
        /// three folder settings DownloadReport combines into the save path and the returned link.
        /// </summary>
        private readonly IAppConfig _config;
        private readonly IFeeCategoryBL _category;

        public ReportController(ILogger<HomeController> logger, IRegistrationStatusBL status, IReportBL report, IAppConfig config, IProvinceBL province, IInstitutionTypeBL instType, ICityBL city, IInvoiceStatusBL invoiceStatus, IFeeCategoryBL category)
        {
            _city = city;
            _invoiceStatus = invoiceStatus;
            _config = config;
            _logger = logger;
            _status = status;
            _report = report;
            _instType = instType;
            _province = province;
            _category = category;
        }

        /// <summary>
        /// Compliance and Certificates pass true and get only the active registration-status list;
        /// FacilityList, Documents and Surveys pass false and also get active institution types,
        /// provinces and cities for the configured default country. The property-name strings given
        /// to each SelectList must match the properties of the items the BL returns.
        /// </summary>
        private async Task SetViewBags(bool isCompliance)
        {
            var statusList = await _status.GetByStatus(true);
            ViewBag.StatusList = new SelectList(statusList, "StatusId", "StatusName");

            if (!isCompliance)
            {
                int countryId = _config.DefaultCountryId;
                var instTypeList = await _instType.GetByStatus(true);
                ViewBag.InstitutionTypeList = new SelectList(instTypeList, "InstitutionTypeId", "InstitutionTypeName");

                var provinceList = await _province.GetByCountry(countryId, true);
                ViewBag.ProvinceList = new SelectList(provinceList, "ProvinceId", "ProvinceName");

                var cityList = await _city.GetByCountry(countryId, true);
                ViewBag.CityList = new SelectList(cityList, "CityId", "CityName");
            }
        }


        /// <summary>
        /// The invoice statuses go under the same ViewBag.StatusList key that SetViewBags uses for
        /// registration statuses. The Invoices view therefore reads invoice statuses under that
        /// name, together with the active fee categories in CategoryList.
        /// </summary>
        private async Task SetInvoiceViewBags()
        {
            var statusList = await _invoiceStatus.GetByStatus(true);
            ViewBag.StatusList = new SelectList(statusList, "StatusId", "StatusName");


            var categoryList = await _category.GetByStatus(true);
            ViewBag.CategoryList = new SelectList(categoryList, "CategoryId", "CategoryName");

        }
        [HttpGet]
        public async Task<IActionResult> Compliance()
        {
            await SetViewBags(true);
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> Compliance(string statusId)
        {
            try
            {
                // Int32.Parse throws on a null, empty or non-numeric statusId. The catch block
                // below turns that into the generic error response rather than a 400.
                var excelData = await _report.GetCompliance(System.Int32.Parse(statusId));
                // The workbook is written even when the table has no rows. The link is only
                // offered to the user when rows came back.
                var tempPath = DownloadReport(excelData, "Compliance");
                excelData.Dispose();
                // Success mirrors whether any rows came back. The message embeds tempPath in an
                // HTML anchor, so the client is expected to render it as markup.
                return Json(
                  new JsonFeedback
                  {
                      Message = excelData.Rows.Count > 0 ? $"{SystemMessages.Message.DownloadingComplete}.<br/><br/> Click <a href='{tempPath}'  target='_blank'>here</a> to download the file." : SystemMessages.Message.NoRecordsFound,
                      Success = excelData.Rows.Count > 0,
                  });


            }
            catch (Exception ex)
            {
                // The exception is logged with the shared Startup.EventId and the controller name,
                // and the details stay out of the response.
                _logger.LogError(Startup.EventId, ex, "ReportController");
                return Json(
                 new JsonFeedback
                 {
                     Message = SystemMessages.Message.ErrorMessage,
                     Success = false,
                 });

            }
        }



        [HttpGet]
        public async Task<IActionResult> FacilityList()
        {
            await SetViewBags(false);
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> FacilityList(int? year, int? provinceId, int? cityId, int? institutionTypeId, int? statusId)
        {
            try
            {
                // The filters are bound by MVC model binding. An empty form field binds as null
                // and is passed through unchanged, as is a value that fails to bind, because
                // ModelState is not checked here.
                var excelData = await _report.GetFacilityList(year, provinceId, cityId, institutionTypeId, statusId);
                var tempPath = DownloadReport(excelData, "Facility");
                excelData.Dispose();
                return Json(
                  new JsonFeedback
                  {
                      Message = excelData.Rows.Count > 0 ? $"{SystemMessages.Message.DownloadingComplete}.<br/><br/> Click <a href='{tempPath}'  target='_blank'>here</a> to download the file." : SystemMessages.Message.NoRecordsFound,
                      Success = excelData.Rows.Count > 0,
                  });

            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "ReportController");
                return Json(
                 new JsonFeedback
                 {
                     Message = SystemMessages.Message.ErrorMessage,
                     Success = false,
                 });

            }
        }

        [HttpGet]
        public async Task<IActionResult> Certificates()
        {
            await SetViewBags(true);
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> Certificates(string year)
        {
            try
            {
                // A non-numeric year throws FormatException before any file is written, which is
                // why the raw string can go into the report name below.
                var excelData = await _report.GetCertificates(System.Int32.Parse(year));
                // The raw year string goes into the file name. Parse has already rejected anything
                // that is not an integer.
                var tempPath = DownloadReport(excelData, "Certificates_" + year);
                excelData.Dispose();
                return Json(
                  new JsonFeedback
                  {
                      Message = excelData.Rows.Count > 0 ? $"{SystemMessages.Message.DownloadingComplete}.<br/><br/> Click <a href='{tempPath}'  target='_blank'>here</a> to download the file." : SystemMessages.Message.NoRecordsFound,
                      Success = excelData.Rows.Count > 0,
                  });


            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "ReportController");
                return Json(
                 new JsonFeedback
                 {
                     Message = SystemMessages.Message.ErrorMessage,
                     Success = false,
                 });

            }
        }

        [HttpGet]
        public async Task<IActionResult> Invoices()
        {
            await SetInvoiceViewBags();
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> Invoices(string invoiceDateFrom, string invoiceDateTo, string categoryId, string statusId)
        {
            try
            {
                // Each blank field becomes null before the BL call. DateTime.Parse uses the
                // server's current culture, so the accepted date format follows that culture, and
                // an unparseable value lands in the catch block.
                DateTime? dtFrom = string.IsNullOrEmpty(invoiceDateFrom) ? null : DateTime.Parse(invoiceDateFrom);
                DateTime? dtTo = string.IsNullOrEmpty(invoiceDateTo) ? null : DateTime.Parse(invoiceDateTo);
                int? category = string.IsNullOrEmpty(categoryId) ? null : int.Parse(categoryId);
                int? status = string.IsNullOrEmpty(statusId) ? null : int.Parse(statusId);

                // The category and status values come from the CategoryId and StatusId values of
                // the lists built in SetInvoiceViewBags.
                var excelData = await _report.GetInvoices(dtFrom, dtTo, category, status);
                var tempPath = DownloadReport(excelData, "Invoices");
                excelData.Dispose();
                return Json(
                  new JsonFeedback
                  {
                      Message = excelData.Rows.Count > 0 ? $"{SystemMessages.Message.DownloadingComplete}.<br/><br/> Click <a href='{tempPath}'  target='_blank'>here</a> to download the file." : SystemMessages.Message.NoRecordsFound,
                      Success = excelData.Rows.Count > 0,
                  });


            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "ReportController");
                return Json(
                 new JsonFeedback
                 {
                     Message = SystemMessages.Message.ErrorMessage,
                     Success = false,
                 });

            }
        }

        [HttpGet]
        public async Task<IActionResult> Documents()
        {
            await SetViewBags(false);
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> Documents(
    int? institutionTypeId,
    DateTime? startDate,
    DateTime? endDate,
                int pageNumber = 1,
                int pageSize = 50
)
        {
            try
            {
                // Normalize 0 -> null (meaning "All")
                int? institutionType = institutionTypeId > 0 ? institutionTypeId : null;

                // Clamp paging
                if (pageNumber < 1) pageNumber = 1;
                // For example, pageSize 0 becomes 1 and pageSize 1000 becomes 500, so a single
                // export never exceeds 500 rows.
                if (pageSize < 1) pageSize = 1;
                if (pageSize > 500) pageSize = 500;

                // Defaults:
                // - If both blank => endDate = today, startDate = today - 30 days
                // - If only endDate => startDate = endDate - 30 days
                // - If only startDate => endDate = today
                if (!startDate.HasValue && !endDate.HasValue)
                {
                    // DateTime.Today is the server's local date at midnight, so the default window
                    // runs from 30 days before today up to today's midnight.
                    endDate = DateTime.Today;
                    startDate = endDate.Value.AddDays(-30);
                }
                else if (!startDate.HasValue && endDate.HasValue)
                {
                    // Only the start is derived here. An explicit endDate is kept as posted.
                    startDate = endDate.Value.AddDays(-30);
                }
                else if (startDate.HasValue && !endDate.HasValue)
                {
                    // A start date with no end extends the range up to the server's current date.
                    endDate = DateTime.Today;
                }

                // If both provided but reversed, use the start date as the end date
                if (startDate.HasValue && endDate.HasValue && startDate.Value > endDate.Value)
                    endDate = startDate;

                // Sorting is fixed to newest document first. The paging values passed are the
                // clamped ones, so the BL never sees a page below 1 or a size above 500.
                var excelData = await _report.GetDocuments(
                    institutionType,
                    startDate,
                    endDate,
                    pageNumber,
                    pageSize,
                    "DocumentCreatedDate",
                    "DESC"
                );

                // Each call creates a new file named Documents plus a fresh Guid, so repeated
                // exports never overwrite one another.
                var tempPath = DownloadReport(excelData, "Documents");

                // The message reports the clamped paging values, e.g. a posted pageSize of 1000 is
                // shown as 500. Rows.Count can be smaller than pageSize on the last page.
                return Json(new JsonFeedback
                {
                    Message = excelData.Rows.Count > 0
                        ? $"{SystemMessages.Message.DownloadingComplete}.<br/><br/> Click <a href='{tempPath}' target='_blank'>here</a> to download the file. (Page {pageNumber} with {pageSize} records)"
                        : SystemMessages.Message.NoRecordsFound,
                    Success = excelData.Rows.Count > 0,
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "ReportController");
                return Json(new JsonFeedback
                {
                    Message = SystemMessages.Message.ErrorMessage,
                    Success = false,
                });
            }
        }

        [HttpGet]
        public async Task<IActionResult> Surveys()
        {
            await SetViewBags(false);
            return View();
        }

        /// <summary>
        /// surveyYear, the quarter string and the inspection flag are forwarded as given. Only the
        /// institution type, the quarter literal "null" and the paging values are normalized.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Surveys(
            int? surveyYear,
            string? surveyQuarter,
            bool? hadInspectionThisQuarter,
            int? institutionTypeId,
            int pageNumber = 1,
            int pageSize = 20
        )
        {
            try
            {
                // 0 => null means "All Institution Types"
                int? institutionType = institutionTypeId > 0 ? institutionTypeId : null;

                // treat the literal "null" as no quarter
                if (surveyQuarter == "null") surveyQuarter = null;

                // Clamp paging
                if (pageNumber < 1) pageNumber = 1;
                // Same clamping as Documents, although this report defaults to 20 rows per page
                // rather than 50.
                if (pageSize < 1) pageSize = 1;
                if (pageSize > 500) pageSize = 500;

                // Unlike Documents, no date window or sort order is imposed here, so the row order
                // is whatever GetSurveys returns.
                var excelData = await _report.GetSurveys(
                    surveyYear,
                    surveyQuarter,
                    hadInspectionThisQuarter,
                    institutionType,
                    pageNumber,
                    pageSize
                );

                var tempPath = DownloadReport(excelData, "Surveys");

                return Json(new JsonFeedback
                {
                    Message = excelData.Rows.Count > 0
                        ? $"{SystemMessages.Message.DownloadingComplete}.<br/><br/> Click <a href='{tempPath}' target='_blank'>here</a> to download the file. (Page {pageNumber} with {pageSize} records)"
                        : SystemMessages.Message.NoRecordsFound,
                    Success = excelData.Rows.Count > 0,
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "ReportController");
                return Json(new JsonFeedback
                {
                    Message = SystemMessages.Message.ErrorMessage,
                    Success = false,
                });
            }
        }




        /// <summary>
        /// Writes the DataTable to a single-sheet workbook and returns a site-relative link to it.
        /// The file name is reportName plus a new Guid, so each run writes its own file. An
        /// empty table still produces a file holding only the title and header row.
        /// </summary>
        private string DownloadReport(DataTable dT, string reportName)
        {

            // The report name doubles as the sheet name. The table header goes in row 5 starting
            // at column 4 (D), and data starts on row 6. For example, 3 columns and 2 rows fill
            // D5:F5 with headers and D6:F7 with values.
            string strWorksheetName = reportName;
            int rowStart = 5;
            int colStart = 4;

            using var wb = new ClosedXML.Excel.XLWorkbook();
            var ws = wb.Worksheets.Add(strWorksheetName);

            // Set the report header.
            var rangeTitle = ws.Range("D1:J1");
            // The title spans D1:J1 whatever the column count, so narrower tables sit under part
            // of it and wider ones extend past it.
            rangeTitle.Merge();
            rangeTitle.Value = reportName + " Report";

            rangeTitle.Style.Font.FontSize = 22;
            rangeTitle.Style.Font.Bold = true;
            rangeTitle.Style.Fill.BackgroundColor = ClosedXML.Excel.XLColor.LightBlue;
            rangeTitle.Style.Alignment.Horizontal = ClosedXML.Excel.XLAlignmentHorizontalValues.Center;

            // Set the table column header.
            for (int col = 0; col < dT.Columns.Count; col++)
            {
                // Header cells take the DataTable column names verbatim, so a column's caption in
                // the file is decided by the query behind IReportBL.
                ws.Cell(rowStart, colStart + col).Value = dT.Columns[col].ColumnName;
            }

            // Mapping the DataTable values to Excel cell.
            for (int row = 0; row < dT.Rows.Count; row++)
            {
                for (int col = 0; col < dT.Columns.Count; col++)
                {
                    // Every value is written through ToString, so numbers and dates land as text
                    // formatted in the server culture, and a DBNull value becomes an empty cell.
                    ws.Cell(rowStart + row + 1, colStart + col).Value = dT.Rows[row][col].ToString();
                }
            }

            // Bolded the table header text.
            var rowHeader = ws.Row(rowStart);
            // This styles the whole worksheet row 5, not just the table's columns.
            rowHeader.Style.Font.Bold = true;
            rowHeader.Style.Font.FontSize = 11;
            rowHeader.Style.Fill.BackgroundColor = ClosedXML.Excel.XLColor.LightGray;

            // Set cell borders.
            int colStop = colStart + dT.Columns.Count - 1;
            // rowStop is the header row plus one row per record. For example, 2 rows give 7, and
            // an empty table gives 5, so the borders then cover only the header.
            int rowStop = rowStart + dT.Rows.Count;
            var rngTable = ws.Range(rowStart, colStart, rowStop, colStop);
            rngTable.Style.Border.OutsideBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            rngTable.Style.Border.InsideBorder = ClosedXML.Excel.XLBorderStyleValues.Thin;
            // This range excludes the header so the header keeps the bold styling set above.
            var rngDatas = ws.Range(rowStart + 1, colStart, rowStop, colStop);
            rngDatas.Style.Font.FontName = "Calibri";
            rngDatas.Style.Font.FontSize = 11;

            // Set content 
            ws.Columns().AdjustToContents();

            // These three settings build both the physical location and the link. rootFolder
            // appears only in the disk path.
            var rootFolder = _config.AppData.GlobalRootFolder;
            var rootPath = _config.AppData.RootPath;
            var folderName = _config.AppData.ReportFolder;
            // The N format writes the Guid as 32 hex digits without hyphens, giving names like
            // Invoices_ followed by those digits and .xlsx.
            var fileName = string.Format("{0}_{1:N}.xlsx", reportName, Guid.NewGuid());

            // The path is rooted at the process working directory. The returned link omits
            // rootFolder, so it resolves only if rootFolder is the folder the site serves static
            // files from.
            var pathName = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), rootFolder, rootPath, folderName);
            var filePath = System.IO.Path.Combine(pathName, fileName);
            // The folder is created first because SaveAs needs the target directory to exist.
            DirectoryCheck(pathName);

            // Saved files are not removed here; each export adds one more file to the report
            // folder.
            wb.SaveAs(filePath);

            // Forward slashes are used regardless of the server OS because the result is a URL,
            // not a file path.
            return string.Format("/{0}/{1}/{2}", rootPath, folderName, fileName);

        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, so a fresh deployment
        /// with none of the configured folders still works.
        /// </summary>
        private static void DirectoryCheck(string rootPath)
        {
            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }
        }

    }
}
