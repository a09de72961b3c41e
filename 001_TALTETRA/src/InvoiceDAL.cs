/*
 * Invoice data access, where each method runs one stored procedure through IDbHelper on the
 * configured TALTETRA connection string. Write methods use ExecuteScalar and convert a DBNull
 * scalar to 0. Read methods return the IDataReader unread, leaving the caller to map and dispose
 * it. Paged reads send named, typed SqlParameters with defaults for null arguments, while the
 * other calls pass positional object arrays.
 */
using System.Data;
using Data.Access;
using Microsoft.Data.SqlClient;
using TALTETRA.Config;
using TALTETRA.Dto;

namespace TALTETRA
{
    public class InvoiceDAL : IInvoiceDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public InvoiceDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        /// <summary>
        /// Returns the procedure's scalar as an int. Because the cast unboxes, a scalar of any
        /// other numeric type throws InvalidCastException rather than converting.
        /// </summary>
        public async Task<int> Insert(InvoiceDto obj)
        {
            Console.WriteLine("Proc_Invoice_InsertWithLineItems =>", new object[]
            {
                obj.OrganisationId, obj.FeeIds, obj.ItemDescriptions, obj.DataXml, obj.CreatedBy
            });
            // Values are passed by position and must follow the procedure's parameter order.
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Invoice_InsertWithLineItems", new object[] { obj.OrganisationId, obj.FeeIds, obj.ItemDescriptions, obj.DataXml, obj.CreatedBy });
            return result != DBNull.Value ? (int)result : 0;
        }

        /// <summary>
        /// Returns the new invoice id as a long, which the caller passes back unchanged. The
        /// unboxing cast needs the scalar to be a boxed long, so an int result would throw.
        /// </summary>
        public async Task<long> Insert(int organisationId, int institutionId, int categoryId, string lineItemDescription, string createdBy)
        {
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Invoice_Insert", new object[] { organisationId, institutionId, categoryId, lineItemDescription, createdBy });
            return result != DBNull.Value ? (long)result : 0L;
        }

        /// <summary>
        /// Sends the exchange rate together with the new status, in the positional order the
        /// procedure expects.
        /// </summary>
        public async Task<int> SetPaymentStatus(Invoice obj)
        {
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Invoice_UpdatePaymentStatus", new object[] { obj.InvoiceId, obj.ExchangeRate, obj.StatusId, obj.UpdatedBy });
            return result != System.DBNull.Value ? (int)result : 0;
        }

        public async Task<int> SetStatus(Invoice obj)
        {
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Invoice_UpdateStatus", new object[] { obj.InvoiceId, obj.StatusId, obj.UpdatedBy });
            return result != System.DBNull.Value ? (int)result : 0;
        }

        /// <summary>
        /// Null arguments fall back to an empty search term, the DateIssuedUtc sort column and
        /// "desc" order. SqlClient truncates string values longer than the declared sizes, so
        /// search terms are cut at 50 characters and the sort order at 4, which fits "asc" and
        /// "desc".
        /// </summary>
        public async Task<IDataReader> GetAllOptimized(int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder)
        {
            SqlParameter[] prms = new[]{
                new SqlParameter("@PageNumber", SqlDbType.Int) { Value = pageNumber }
                , new SqlParameter("@PageSize", SqlDbType.Int) { Value = pageSize }
                , new SqlParameter("@SearchTerm", SqlDbType.NVarChar, 50) { Value = searchTerm ?? string.Empty }
                , new SqlParameter("@SortColumn", SqlDbType.NVarChar, 50) { Value = sortColumn ?? "DateIssuedUtc" }
                , new SqlParameter("@SortOrder", SqlDbType.NVarChar, 4) { Value = sortOrder ?? "desc" }
            };
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Invoice_GetAll_v2", prms);
        }

        public async Task<IDataReader> GetAllPractitionerOptimized(int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder, long practitionerId)
        {
            SqlParameter[] prms = new[]
            {
                new SqlParameter("@PractitionerId", SqlDbType.BigInt) { Value = practitionerId },
                new SqlParameter("@PageNumber", SqlDbType.Int) { Value = pageNumber }
                , new SqlParameter("@PageSize", SqlDbType.Int) { Value = pageSize }
                , new SqlParameter("@SearchTerm", SqlDbType.NVarChar, 50) { Value = searchTerm ?? string.Empty }
                , new SqlParameter("@SortColumn", SqlDbType.NVarChar, 50) { Value = sortColumn ?? "DateIssuedUtc" }
                , new SqlParameter("@SortOrder", SqlDbType.NVarChar, 4) { Value = sortOrder ?? "desc" }
            };
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Invoice_GetByPractitionerId_v2", prms);
        }

        /// <summary>
        /// These unpaged reads pass no typed parameters, so the procedure's own defaults govern
        /// sorting.
        /// </summary>
        public async Task<IDataReader> GetAll() => await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Invoice_GetAll");
        public async Task<IDataReader> Get(long invoiceId) => await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Invoice_GetById", new object[] { invoiceId });
        public async Task<IDataReader> GetAll(long practitionerId) => await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Invoice_GetByPractitionerId", new object[] { practitionerId });
    }
}
