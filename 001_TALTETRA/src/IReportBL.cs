/*
 * Report queries that return untyped DataTable results, with most filters declared nullable.
 */
namespace TALTETRA;

using System.Data;

public interface IReportBL
{
    Task<DataTable> GetCompliance(int statusId);
    Task<DataTable> GetFacilityList(int? year, int? provinceId, int? cityId, int? institutionTypeId, int? statusId);
    Task<DataTable> GetCertificates(int year);
    Task<DataTable> GetInvoices(DateTime? invoiceDateFrom, DateTime? invoiceDateTo, int? categoryId, int? statusId);
    /// <summary>
    /// When omitted, paging defaults to page 1 with 20 rows; surveyQuarter is a nullable string.
    /// </summary>
    Task<DataTable> GetSurveys(int? surveyYear, string? surveyQuarter, bool? hadInspectionThisQuarter, int? institutionTypeId, int pageNumber = 1, int pageSize = 20);
    /// <summary>
    /// When omitted, paging defaults to page 1 with 50 rows, sorted by DocumentCreatedDate in DESC
    /// order.
    /// </summary>
    Task<DataTable> GetDocuments(int? institutionTypeId, DateTime? startDate, DateTime? endDate, int pageNumber = 1, int pageSize = 50, string sortColumn = "DocumentCreatedDate", string sortDirection = "DESC");
}
