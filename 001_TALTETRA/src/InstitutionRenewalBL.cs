/*
 * Loads institution renewals and turns each database row into an InstitutionRenewal with its
 * institution, council, invoice, fee category, currency and invoice status filled in. Both public
 * methods open a reader from the renewal DAL, pass each row to GetRow and collect the results. A
 * reader with no rows gives an empty list. The using block disposes the reader once the list is
 * built.
 */
using TALTETRA.DataAccessLayer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Policy;


namespace TALTETRA
{
    public class InstitutionRenewalBL : IInstitutionRenewalBL
    {
        private readonly IInstitutionRenewalDAL dal;
        public InstitutionRenewalBL(IInstitutionRenewalDAL _dal)
        {
            dal = _dal;
        }

        public async Task<List<InstitutionRenewal>> GetAllRenewals()
        {
            List<InstitutionRenewal> dataList = new List<InstitutionRenewal>();
            // The using block disposes the reader even when GetRow throws partway through, so a
            // bad row does not leave the reader open.
            using (IDataReader dRow = await dal.GetAll())
            {
                while (dRow.Read())
                {
                    dataList.Add(GetRow(dRow));
                }
                return dataList;
            }
        }

        public async Task<List<InstitutionRenewal>> GetRenewals(long practitionerId)
        {
            List<InstitutionRenewal> dataList = new List<InstitutionRenewal>();
            // Same loop as GetAllRenewals, except the DAL overload receives the practitioner id to
            // narrow the rows.
            using (IDataReader dRow = await dal.GetAll(practitionerId))
            {
                while (dRow.Read())
                {
                    dataList.Add(GetRow(dRow));
                }
                return dataList;
            }
        }

        /// <summary>
        /// Maps one flat row into the nested object graph, handling each column one of three ways.
        /// Text columns that may be DBNull become string.Empty, and nullable dates and decimals
        /// become null. Columns that are cast directly are required: a DBNull in InstitutionId,
        /// RegistrationNumber, CurrencyName, CurrencyCode, CurrencySymbol, CurrencyId,
        /// DateIssuedUtc, either VAT total, RenewalId, InvoiceId or RenewalDate throws
        /// InvalidCastException.
        /// </summary>
        private static InstitutionRenewal GetRow(IDataRecord rw)
        {
            // The same InstitutionId column feeds both Institution and Invoice. StatusId falls
            // back to 0 instead of null. RenewalId and InvoiceId are unboxed as long, so those
            // columns must come back as 64-bit integers; an int value would fail the cast.
            return new InstitutionRenewal
            {
                Institution = new Institution
                {
                    Council = new Council
                    {
                        CouncilCode = rw["CouncilCode"] != DBNull.Value ? (string)rw["CouncilCode"] : string.Empty,
                        CouncilName = rw["CouncilName"] != DBNull.Value ? (string)rw["CouncilName"] : string.Empty,
                    },
                    InstitutionId = (int)rw["InstitutionId"],
                    InstitutionName = rw["InstitutionName"] != DBNull.Value ? (string)rw["InstitutionName"] : string.Empty,
                    RegistrationNumber = (string)rw["RegistrationNumber"],
                    RegistrationDate = rw["RegistrationDate"] == DBNull.Value ? null : (DateTime)rw["RegistrationDate"]
                },
                Invoice = new Invoice
                {
                    Category = new FeeCategory
                    {
                        CategoryName = rw["CategoryName"] != DBNull.Value ? (string)rw["CategoryName"] : string.Empty
                    },
                    DatePaidUtc = rw["DatePaidUtc"] == DBNull.Value ? null : (DateTime)rw["DatePaidUtc"],
                    Currency = new Currency
                    {
                        CurrencyName = (string)rw["CurrencyName"],
                        CurrencyCode = (string)rw["CurrencyCode"],
                        CurrencyCulture = rw["CurrencyCulture"] != DBNull.Value ? (string)rw["CurrencyCulture"] : string.Empty,
                        CurrencySymbol = (string)rw["CurrencySymbol"],
                    },
                    CurrencyId = (int)rw["CurrencyId"],
                    DiscountPercentage = rw["DiscountPercentage"] == DBNull.Value ? null : (decimal)rw["DiscountPercentage"],
                    DateIssuedUtc = (DateTime)rw["DateIssuedUtc"],
                    ExchangeRate = rw["ExchangeRate"] == DBNull.Value ? null : (decimal)rw["ExchangeRate"],
                    InstitutionId = (int)rw["InstitutionId"],
                    InvoiceNumber = rw["InvoiceNumber"] != DBNull.Value ? (string)rw["InvoiceNumber"] : string.Empty,
                    Status = new InvoiceStatus
                    {
                        StatusName = rw["StatusName"] != DBNull.Value ? (string)rw["StatusName"] : string.Empty
                    },
                    StatusId = rw["StatusId"] != DBNull.Value ? (int)rw["StatusId"] : 0,
                    TotalExcludingVAT = (decimal)rw["TotalExcludingVAT"],
                    TotalIncludingVAT = (decimal)rw["TotalIncludingVAT"],
                    VATPercentage = rw["VATPercentage"] == DBNull.Value ? null : (decimal)rw["VATPercentage"]
                },

                RenewalId = (long)rw["RenewalId"],
                InvoiceId = (long)rw["InvoiceId"],
                RenewalDate = (DateTime)rw["RenewalDate"]
            };            
        }
    }
}
