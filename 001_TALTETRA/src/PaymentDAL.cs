/*
 * Runs the payment stored procedures on the TALTETRA connection string, passing values as an
 * unnamed object array. Get returns an open reader, which PaymentBL reads and disposes. Insert,
 * Set and Remove return the procedure's scalar unboxed as an int, or 0 when it is DB null.
 */
using Data.Access;
using TALTETRA.Config;
using System.Data;

namespace TALTETRA
{
    public class PaymentDAL : IPaymentDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public PaymentDAL(IDbHelper _dal, IAppConfig _config)
        {
            this.dal = _dal;
            this.config = _config;
        }

        public async Task<IDataReader> Get(long invoiceId)
        {
            object[] parameters =
            {
                invoiceId
            };
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Payment_GetByInvoiceId", parameters);
        }

        public async Task<int> Insert(Payment obj)
        {
            // An empty nullable property such as PaymentTypeId or DatePaidUtc boxes to a null
            // reference. The ! operator does nothing at run time, so those nulls reach the helper
            // unchanged.
            object[] parameters =
            {
                obj.InvoiceId,
                obj.PaymentTypeId!,
                obj.AmountPaid!,
                obj.ExchangeRateValue!,
                obj.AdditionalNotes!,
                obj.TransactionReferenceNo!,
                obj.TransactionCheckUrl!,
                obj.DatePaidUtc!,
                obj.CreatedBy!
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Payment_Insert",
                                                 parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        public async Task<int> Set(Payment obj)
        {
            // The update sends different values from the insert. PayNowReference, MerchantFee and
            // CustomerFee are sent only here. PaymentTypeId, ExchangeRateValue, notes, check URL
            // and paid date are not sent.
            object[] parameters =
            {
                obj.InvoiceId,
                obj.AmountPaid!,
                obj.TransactionReferenceNo!,
                obj.PayNowReference!,
                obj.MerchantFee!,
                obj.CustomerFee!,
                obj.UpdatedBy!
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Payment_Update",
                                                 parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        public async Task<int> Remove(long invoiceId)
        {
            object[] parameters =
            {
                invoiceId
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Payment_Delete",
                                                 parameters);
            // A DB-null scalar becomes 0, which PaymentBL.Delete reports as false.
            return scalar != DBNull.Value ? (int)scalar : 0;
        }
    }
}
