/*
 * Business layer for payments keyed by invoice. Save, Update and Delete pass to IPaymentDAL and
 * report success when the returned count is above 0. GetByInvoiceId maps the first reader row into
 * a Payment.
 */
using System.Data;

namespace TALTETRA
{
    public class PaymentBL : IPaymentBL
    {
        private readonly IPaymentDAL dal;

        public PaymentBL(IPaymentDAL _dal)
        {
            this.dal = _dal;
        }

        public async Task<bool> Save(Payment obj)
        {
            var count = await dal.Insert(obj);
            return count > 0;
        }

        public async Task<bool> Update(Payment obj)
        {
            var count = await dal.Set(obj);
            return count > 0;
        }

        /// <summary>
        /// Delete takes an invoice id, not a PaymentId, and reports true when the delete
        /// procedure's scalar is above 0.
        /// </summary>
        public async Task<bool> Delete(long invoiceId)
        {
            var count = await dal.Remove(invoiceId);
            return count > 0;
        }

        public async Task<Payment> GetByInvoiceId(long invoiceId)
        {
            using (IDataReader rw = await dal.Get(invoiceId))
            {
                // Only the first row is read. With no row, a blank Payment with an empty Guid
                // PaymentId and InvoiceId 0 is returned instead of null.
                return rw.Read() ? GetRow(rw) : new Payment();
            }
        }

        /// <summary>
        /// PaymentId and InvoiceId are cast directly and throw if DB null. Nullable amounts, ids
        /// and dates stay null, and text becomes string.Empty. Fees, PayNowReference and audit
        /// fields are not read.
        /// </summary>
        private static Payment GetRow(IDataRecord rw)
        {
            return new Payment
            {
                AdditionalNotes = rw["AdditionalNotes"] != DBNull.Value ? (string)rw["AdditionalNotes"] : string.Empty,
                AmountPaid = rw["AmountPaid"] != DBNull.Value ? (decimal)rw["AmountPaid"] : null,
                PaymentId = (Guid)rw["PaymentId"],
                PaymentTypeId = rw["PaymentTypeId"] != DBNull.Value ? (int)rw["PaymentTypeId"] : null,
                DatePaidUtc = rw["DatePaidUtc"] != DBNull.Value ? (DateTime)rw["DatePaidUtc"] : null,
                InvoiceId = (long)rw["InvoiceId"],
                ExchangeRateValue = rw["ExchangeRateValue"] != DBNull.Value ? (decimal)rw["ExchangeRateValue"] : null,
                TransactionCheckUrl = rw["TransactionCheckUrl"] != DBNull.Value ? (string)rw["TransactionCheckUrl"] : string.Empty,
                TransactionReferenceNo = rw["TransactionReferenceNo"] != DBNull.Value ? (string)rw["TransactionReferenceNo"] : string.Empty

            };
        }
    }
}
