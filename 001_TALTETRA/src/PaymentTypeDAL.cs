/*
 * Runs the payment type stored procedures on the TALTETRA connection string. GetAll and Get return
 * an open reader, which PaymentTypeBL consumes and disposes. Insert, Set and SetStatus return the
 * procedure's scalar unboxed as an int. A DB-null scalar is turned into 0, so the business layer
 * reports false.
 */
using Data.Access;
using TALTETRA.Config;
using System.Data;

namespace TALTETRA
{
    public class PaymentTypeDAL : IPaymentTypeDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public PaymentTypeDAL(IDbHelper _dal, IAppConfig _config)
        {
            this.dal = _dal;
            this.config = _config;
        }

        public async Task<IDataReader> GetAll(bool active)
        {
            object[] parameters =
            {
                active
            };

            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_PaymentType_GetByStatus",
                                           parameters);
        }

        public async Task<IDataReader> Get(int paymentTypeId)
        {
            object[] parameters =
            {
                paymentTypeId
            };

            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_PaymentType_GetById",
                                           parameters);
        }

        public async Task<int> Insert(PaymentType obj)
        {
            // No id is sent on insert. Only the name, code, description and CreatedBy go to the
            // procedure.
            object[] parameters =
            {
                obj.PaymentTypeName!,
                obj.PaymentTypeCode!,
                obj.PaymentTypeDescription!,
                obj.CreatedBy!
            };

            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_PaymentType_Insert",
                                                 parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        public async Task<int> Set(PaymentType obj)
        {
            // Set sends the id with the text fields and UpdatedBy but not Active, which only
            // SetStatus sends.
            object[] parameters =
            {
                obj.PaymentTypeId!,
                obj.PaymentTypeName!,
                obj.PaymentTypeCode!,
                obj.PaymentTypeDescription!,
                obj.UpdatedBy!
            };

            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_PaymentType_Update",
                                                 parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        public async Task<int> SetStatus(PaymentType obj)
        {
            // Only the id, the new Active value and UpdatedBy are sent, so the name, code and
            // description held in obj are ignored here.
            object[] parameters =
            {
                obj.PaymentTypeId!,
                obj.Active,
                obj.UpdatedBy!
            };

            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_PaymentType_UpdateStatus",
                                                 parameters);
            // A DB-null scalar becomes 0. Any non-int value would fail the unbox with
            // InvalidCastException.
            return scalar != DBNull.Value ? (int)scalar : 0;
        }
    }
}
