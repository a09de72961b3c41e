/*
 * Declares the report queries. Each one answers a DataTable built from its filter arguments, most
 * of which are nullable.
 */
namespace TALTETRA;

public interface IReportDAL
{
    Task<DataTable> GetAll(int statusId);
    Task<DataTable> GetFacilityReport(int? institutionTypeId, int? year, int? provinceId, int? cityId, int? statusId);
    Task<DataTable> GetAllCertificatesByYear(int year);
    Task<DataTable> GetInvoicesReport(DateTime? invoiceDateFrom, DateTime? invoiceDateTo, int? categoryId, int? statusId);
    /// <summary>
    /// The survey and document upload reports also take paging, defaulting to page 1 with 20 or 50
    /// rows; the document report sorts on DocumentCreatedDate, descending, unless told otherwise.
    /// </summary>
    Task<DataTable> GetSurveyReportData(int? surveyYear, string surveyQuarter, bool? hadInspectionThisQuarter, int? institutionTypeId, int pageNumber = 1, int pageSize = 20);
    Task<DataTable> GetDocumentUploadReport(int? institutionTypeId, DateTime? startDate, DateTime? endDate, int pageNumber = 1, int pageSize = 50, string sortColumn = "DocumentCreatedDate", string sortDirection = "DESC");
}
