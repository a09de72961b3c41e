/*
 * Invoice business logic over IInvoiceDAL. Scalar results from writes become success flags, and
 * readers become Invoice objects through one static GetRow mapping. Reads come in three shapes: a
 * single invoice, unpaged lists (all or per practitioner), and server-paged lists that also return
 * total and filtered counts taken from the result rows. The unpaged full list is held in
 * IMemoryCache under "InvList" with an absolute expiry of config.CacheTimeoutMinutes. Save and the
 * update calls leave that entry in place, so a cached list can lag behind the database until it
 * expires.
 */
using System.Data;
using Microsoft.Extensions.Caching.Memory;
using TALTETRA.Config;
using TALTETRA.Dto;

namespace TALTETRA 
{
    public class InvoiceBL : IInvoiceBL
    {
        private readonly IInvoiceDAL dal;
        /// <summary>
        /// Holds the full invoice list under the key "InvList"; GetAllInvoiceList and GetAll both
        /// read and write that same entry.
        /// </summary>
        private readonly IMemoryCache memoryCache;
        private readonly IAppConfig config;

        public InvoiceBL(IInvoiceDAL _dal, IMemoryCache _memoryCache, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
            memoryCache = _memoryCache;
        }

        /// <summary>
        /// Each of these returns true only when the procedure's scalar is positive; the data layer
        /// maps a DBNull scalar to 0, which reads as false.
        /// </summary>
        public async Task<bool> Save(InvoiceDto obj) => await this.dal.Insert(obj) > 0;
        public async Task<bool> UpdatePayment(Invoice obj) => await this.dal.SetPaymentStatus(obj) > 0;
        public async Task<bool> UpdateStatus(Invoice obj) => await this.dal.SetStatus(obj) > 0;

        /// <summary>
        /// On a miss this calls GetAll, which checks the same key again, loads the rows and stores
        /// them. This method then stores the same list a second time, which restarts the expiry
        /// window.
        /// </summary>
        private async Task<List<Invoice>> GetAllInvoiceList()
        {
            const string cacheKey = "InvList";
            if (!memoryCache.TryGetValue(cacheKey, out List<Invoice>? InvList))
            {
                InvList = await GetAll();
                memoryCache.Set(cacheKey, InvList
                , new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromMinutes(config.CacheTimeoutMinutes)));
            }

            // After a miss the value comes from GetAll, which always returns a list; after a hit
            // it is whatever was stored under the key.
            return InvList!;
        }

        private async Task<List<Invoice>> GetAll()
        {
            const string cacheKey = "InvList";
            if (!memoryCache.TryGetValue(cacheKey, out List<Invoice>? invoices))
            {
                invoices = new List<Invoice>();
                // The reader is disposed when the block exits, whether the loop completes or a row
                // fails to map.
                using (IDataReader rdr = await dal.GetAll())
                {
                    while (rdr.Read())
                    {
                        invoices.Add(GetRow(rdr));
                    }

                    // The entry is written only after every row has mapped, so a cast failure
                    // part-way through leaves nothing cached.
                    memoryCache.Set(cacheKey, invoices
                    , new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromMinutes(config.CacheTimeoutMinutes)));
                }
            }

            return invoices;
        }

        /// <summary>
        /// Paging, search and sorting all happen in the procedure, and each row carries the same
        /// TotalCount and FilteredCount. For example, page 2 of size 10 over 45 invoices with 12
        /// matching the search yields 2 rows and the counts 45 and 12. An empty page returns an
        /// empty list with both counts 0.
        /// </summary>
        public async Task<(List<Invoice> invoices, int totalRecords, int filteredRecords)> GetAllInvoices(int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder)
        {
            var dataList = new List<Invoice>();
            int totalCount = 0, filteredCount = 0;
            using (IDataReader rdr = await dal.GetAllOptimized(pageNumber, pageSize, searchTerm, sortColumn, sortOrder))
            {
                while (rdr.Read())
                {
                    dataList.Add(GetRow(rdr));
                    // The counts are read from the first row. If TotalCount is 0 or DBNull there,
                    // this test stays true and both counts are read again on the next row.
                    if (totalCount == 0)
                    {
                        totalCount = rdr["TotalCount"] != DBNull.Value ? (int)rdr["TotalCount"] : 0;
                        filteredCount = rdr["FilteredCount"] != DBNull.Value ? (int)rdr["FilteredCount"] : 0;
                    }
                }
                return (dataList, totalCount, filteredCount);
            }
        }

        /// <summary>
        /// Works like GetAllInvoices, except the procedure limits the rows to one practitioner's
        /// invoices.
        /// </summary>
        public async Task<(List<Invoice> invoices, int totalRecords, int filteredRecords)> GetAllPractitionerInvoices(int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder, long practitionerId)
        {
            var dataList = new List<Invoice>();
            int totalCount = 0, filteredCount = 0;
            using (IDataReader rdr = await dal.GetAllPractitionerOptimized(pageNumber, pageSize, searchTerm, sortColumn, sortOrder, practitionerId))
            {
                while (rdr.Read())
                {
                    dataList.Add(GetRow(rdr));
                    if (totalCount == 0)
                    {
                        totalCount = rdr["TotalCount"] != DBNull.Value ? (int)rdr["TotalCount"] : 0;
                        filteredCount = rdr["FilteredCount"] != DBNull.Value ? (int)rdr["FilteredCount"] : 0;
                    }
                }
                return (dataList, totalCount, filteredCount);
            }
        }

        /// <summary>
        /// Returns a default-constructed Invoice rather than null when no row matches.
        /// </summary>
        public async Task<Invoice> GetInvoice(long invoiceId)
        {
            using (IDataReader rdr = await dal.Get(invoiceId))
            {
                return rdr.Read() ? GetRow(rdr) : new Invoice();
            }
        }

        /// <summary>
        /// This practitioner list is neither paged nor cached; each call reads the full result set.
        /// </summary>
        public async Task<List<Invoice>> GetInvoices(long practitionerId)
        {
            var dataList = new List<Invoice>();
            using (IDataReader rdr = await dal.GetAll(practitionerId))
            {
                while (rdr.Read()) dataList.Add(GetRow(rdr));
                return dataList;
            }
        }

        /// <summary>
        /// Passes through the id the procedure returns, which is 0 when the scalar is DBNull.
        /// </summary>
        public async Task<long> CreateInvoice(int organisationId, int institutionId, int categoryId, string lineItemDescription, string createdBy)
        {
            return await dal.Insert(organisationId, institutionId, categoryId, lineItemDescription, createdBy);
        }

        /// <summary>
        /// Required columns are cast directly, so a DBNull in any of them throws
        /// InvalidCastException. Optional text columns become empty strings, PaymentTypeId and
        /// StatusId become 0, and optional decimals and dates become null. VATTotal is derived
        /// rather than read: it is null when VATPercentage is DBNull, and otherwise
        /// TotalIncludingVAT minus TotalExcludingVAT, so 115.00 and 100.00 give 15.00.
        /// InstitutionId is copied into both the invoice and its Institution.
        /// </summary>
        private static Invoice GetRow(IDataRecord rw) => new Invoice
        {
            Category = new FeeCategory
            {
                CategoryName = rw["CategoryName"] != DBNull.Value ? (string)rw["CategoryName"] : string.Empty
            },
            Status = new InvoiceStatus
            {
                StatusName = rw["StatusName"] != DBNull.Value ? (string)rw["StatusName"] : string.Empty
            },
            Currency = new Currency
            {
                CurrencyName = (string)rw["CurrencyName"],
                CurrencyCode = (string)rw["CurrencyCode"],
                CurrencyCulture = rw["CurrencyCulture"] != DBNull.Value ? (string)rw["CurrencyCulture"] : string.Empty,
                CurrencySymbol = (string)rw["CurrencySymbol"]
            },
            Institution = new Institution
            {
                Council = new Council
                {
                    CouncilCode = rw["CouncilCode"] != DBNull.Value ? (string)rw["CouncilCode"] : string.Empty,
                    CouncilName = rw["CouncilName"] != DBNull.Value ? (string)rw["CouncilName"] : string.Empty
                },
                InstitutionId = (int)rw["InstitutionId"],
                InstitutionName = rw["InstitutionName"] != DBNull.Value ? (string)rw["InstitutionName"] : string.Empty,
                RegistrationNumber = (string)rw["RegistrationNumber"],
                RegistrationDate= rw["RegistrationDate"] == DBNull.Value ? null : (DateTime)rw["RegistrationDate"]
            },
            Payment = new Payment
            {
                PayNowReference = rw["PayNowReference"] != DBNull.Value ? (string)rw["PayNowReference"] : string.Empty,
                TransactionReferenceNo = rw["TransactionReferenceNo"] != DBNull.Value ? (string)rw["TransactionReferenceNo"] : string.Empty,
                AdditionalNotes = rw["AdditionalNotes"] != DBNull.Value ? (string)rw["AdditionalNotes"] : string.Empty,
                PType = new PaymentType
                {
                    PaymentTypeId = rw["PaymentTypeId"] != DBNull.Value ? (int)rw["PaymentTypeId"] : 0,
                    PaymentTypeName = rw["PaymentTypeName"] != DBNull.Value ? (string)rw["PaymentTypeName"] : string.Empty
                }
            },
            DatePaidUtc = rw["DatePaidUtc"] == DBNull.Value ? null : (DateTime)rw["DatePaidUtc"],
            CurrencyId = (int)rw["CurrencyId"],
            DiscountPercentage = rw["DiscountPercentage"]== DBNull.Value ? null : (decimal)rw["DiscountPercentage"],
            DateIssuedUtc=(DateTime)rw["DateIssuedUtc"],
            ExchangeRate = rw["ExchangeRate"] == DBNull.Value ? null : (decimal)rw["ExchangeRate"],
            InstitutionId = (int)rw["InstitutionId"],
            InvoiceNumber = rw["InvoiceNumber"] != DBNull.Value ? (string)rw["InvoiceNumber"] : string.Empty,
            StatusId = rw["StatusId"] != DBNull.Value ? (int)rw["StatusId"] : 0,
            TotalExcludingVAT = (decimal)rw["TotalExcludingVAT"],
            TotalIncludingVAT = (decimal)rw["TotalIncludingVAT"],
            VATPercentage = rw["VATPercentage"] == DBNull.Value ? null : (decimal)rw["VATPercentage"],
            VATTotal = rw["VATPercentage"] == DBNull.Value ? null : (decimal)rw["TotalIncludingVAT"] - (decimal)rw["TotalExcludingVAT"],
            InvoiceId = (long)rw["InvoiceId"],
            PaymentInForex=rw["ExchangeRate"]==DBNull.Value

        };
    }
}
