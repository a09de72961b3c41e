/*
 * Business-layer front for the reports. Each method awaits the matching report DAL call through
 * IReportDAL and returns its DataTable unchanged, adding no filtering or shaping of its own.
 */
using TALTETRA.DataAccessLayer;
using System;
using System.Data;
using System.Security.Policy;


namespace TALTETRA
{
    public class ReportBL : IReportBL
    {
        private readonly IReportDAL dal;

        public ReportBL(IReportDAL _dal)
        {
            dal = _dal;
        }

        public async Task<DataTable> GetCompliance(int statusId)
        {
            return await dal.GetAll(statusId);
        }

        /// <summary>
        /// This method takes year first, while the DAL takes institution type first, so the
        /// arguments are rearranged here. Every filter is int?, so the compiler would not catch a
        /// swap that sent a year as an institution type.
        /// </summary>
        public async Task<System.Data.DataTable> GetFacilityList(int? year, int? provinceId, int? cityId, int? institutionTypeId, int? statusId)
        {
            return await dal.GetFacilityReport(institutionTypeId, year, provinceId, cityId, statusId);
        }

        public async Task<System.Data.DataTable> GetCertificates(int year)
        {
            return await dal.GetAllCertificatesByYear(year);
        }
        
        public async Task<System.Data.DataTable> GetInvoices(DateTime? invoiceDateFrom, DateTime? invoiceDateTo, int? categoryId, int? statusId)
        {
            return await dal.GetInvoicesReport(invoiceDateFrom, invoiceDateTo, categoryId, statusId);
        }

        /// <summary>
        /// The default paging of page 1 and 20 rows per page matches the DAL's own defaults, so
        /// callers that leave them out get the same page at either layer.
        /// </summary>
        public async Task<System.Data.DataTable> GetSurveys(int? surveyYear, string surveyQuarter, bool? hadInspectionThisQuarter, int? institutionTypeId, int pageNumber = 1, int pageSize = 20)
        {
            return await dal.GetSurveyReportData(surveyYear, surveyQuarter, hadInspectionThisQuarter, institutionTypeId, pageNumber, pageSize);
        }

        /// <summary>
        /// The paging and sort defaults mirror those of GetDocumentUploadReport: 50 rows per page,
        /// newest DocumentCreatedDate first.
        /// </summary>
        public async Task<System.Data.DataTable> GetDocuments(int? institutionTypeId, DateTime? startDate, DateTime? endDate, int pageNumber = 1, int pageSize = 50, string sortColumn = "DocumentCreatedDate", string sortDirection = "DESC")
        {
            return await dal.GetDocumentUploadReport(institutionTypeId, startDate, endDate, pageNumber, pageSize, sortColumn, sortDirection);
        }

    }
}
