/*
 * Business layer for payment types. Writes go to IPaymentTypeDAL and succeed when the returned
 * count is above 0. Reads map reader rows into PaymentType objects through GetRow. UpdateStatus
 * changes only the active flag, apart from the full Update.
 */
using System.Data;

namespace TALTETRA
{
    public class PaymentTypeBL : IPaymentTypeBL
    {
        private readonly IPaymentTypeDAL dal;

        public PaymentTypeBL(IPaymentTypeDAL _dal)
        {
            this.dal = _dal;
        }
        public async Task<bool> Save(PaymentType obj)
        {
            var count = await dal.Insert(obj);
            return count > 0;
        }

        public async Task<bool> Update(PaymentType obj)
        {
            var count = await dal.Set(obj);
            return count > 0;
        }

        public async Task<bool> UpdateStatus(PaymentType obj)
        {
            var count = await dal.SetStatus(obj);
            return count > 0;
        }

        public async Task<PaymentType> GetById(int paymentTypeId)
        {
            using (IDataReader rw = await dal.Get(paymentTypeId))
            {
                // No matching row yields a blank PaymentType with PaymentTypeId 0 and Active
                // false.
                return rw.Read() ? GetRow(rw) : new PaymentType();
            }
        }

        /// <summary>
        /// Passes active to the by-status procedure and collects every row it returns. No rows
        /// gives an empty list, not null.
        /// </summary>
        public async Task<List<PaymentType>> GetByStatus(bool active)
        {
            var dataList = new List<PaymentType>();
            using (IDataReader rw = await dal.GetAll(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }

        /// <summary>
        /// A null PaymentTypeCode stays null, while a null description becomes string.Empty.
        /// Active, name and id are cast directly and throw if DB null.
        /// </summary>
        private static PaymentType GetRow(IDataRecord rw)
        {
            return new PaymentType
            {
                Active = (bool)rw["Active"],
                PaymentTypeName = (string)rw["PaymentTypeName"],
                PaymentTypeCode = rw["PaymentTypeCode"] != DBNull.Value ? (string)rw["PaymentTypeCode"] : null,
                PaymentTypeId = (int)rw["PaymentTypeId"],
                PaymentTypeDescription = rw["PaymentTypeDescription"] != DBNull.Value ? (string)rw["PaymentTypeDescription"] : string.Empty
            };
        }
    }
}
