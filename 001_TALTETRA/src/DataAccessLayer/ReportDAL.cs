/*
 * Runs reporting stored procedures against the TALTETRA connection string and hands back the first
 * result table from each. Every method follows one pattern: it passes the filter values to the
 * injected helper's ExecuteDataset, then takes Tables[0] from the returned DataSet. ReportBL
 * forwards its filters here through IReportDAL.
 */
using Data.Access;
using TALTETRA.Config;
using System.Data;

namespace TALTETRA.DataAccessLayer
{
    public class ReportDAL : IReportDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public ReportDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<DataTable> GetAll(int statusId)
        {
            // Only the first table is returned, and any further result sets the procedure produces
            // are dropped.
            DataSet ds = await dal.ExecuteDataset(config.TALTETRAConnectionString, "Proc_Report_Compliance_GetByStatusId", statusId);
            return ds.Tables[0];
        }

        public async Task<System.Data.DataTable> GetFacilityReport(int? institutionTypeId, int? year, int? provinceId, int? cityId, int? statusId)
        {
            // The filters go over as a bare list of values with no names, so their order here is
            // what lines them up with the procedure. ReportBL's GetFacilityList takes the same
            // filters in a different order and rearranges them before calling in.
            DataSet ds = await dal.ExecuteDataset(config.TALTETRAConnectionString, "Proc_Report_Institution_GetByTypeId", institutionTypeId, year, provinceId, cityId, statusId);
            return ds.Tables[0];
        }

        public async Task<System.Data.DataTable> GetAllCertificatesByYear(int year)
        {
            DataSet ds = await dal.ExecuteDataset(config.TALTETRAConnectionString, "Proc_Report_Certificates_GetByYear", year);
            return ds.Tables[0];
        }

        public async Task<System.Data.DataTable> GetInvoicesReport(DateTime? invoiceDateFrom, DateTime? invoiceDateTo, int? categoryId, int? statusId)
        {
            DataSet ds = await dal.ExecuteDataset(config.TALTETRAConnectionString, "Proc_Report_Invoices_Get", invoiceDateFrom, invoiceDateTo, categoryId, statusId);
            return ds.Tables[0];
        }

        public async Task<System.Data.DataTable> GetSurveyReportData(int? surveyYear, string surveyQuarter, bool? hadInspectionThisQuarter, int? institutionTypeId, int pageNumber = 1, int pageSize = 20)
        {
            // Paging values go last. With the defaults, a call asks for page 1 with 20 rows per
            // page.
            DataSet ds = await dal.ExecuteDataset(config.TALTETRAConnectionString, "Proc_SurveyResponses_Get",
                surveyYear, surveyQuarter, hadInspectionThisQuarter, institutionTypeId, pageNumber, pageSize);
            return ds.Tables[0];

        }

        public async Task<System.Data.DataTable> GetDocumentUploadReport(int? institutionTypeId,DateTime? startDate, DateTime? endDate,
            int pageNumber = 1, int pageSize = 50, string sortColumn = "DocumentCreatedDate", string sortDirection = "DESC")
        {
            // Sort column and direction travel as plain strings and default to DocumentCreatedDate
            // and DESC. Page size defaults to 50 here, not the 20 used by the survey report.
            DataSet ds = await dal.ExecuteDataset(config.TALTETRAConnectionString, "Proc_DocumentReport_Get",
                institutionTypeId, startDate, endDate, pageNumber, pageSize, sortColumn, sortDirection);
            return ds.Tables[0];
        }
    }
}
