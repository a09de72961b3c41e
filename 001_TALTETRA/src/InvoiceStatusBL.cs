/*
 * Lists invoice statuses filtered by an active flag and maps each row's id and name.
 */
using System.Data;

namespace TALTETRA
{
    public class InvoiceStatusBL : IInvoiceStatusBL
    {
        private readonly IInvoiceStatusDAL dal;

        public InvoiceStatusBL(IInvoiceStatusDAL _dal)
        {
            dal = _dal;
        }

        public async Task<List<InvoiceStatus>> GetByStatus(bool active)
        {
            var dataList = new List<InvoiceStatus>();
            using (IDataReader rdr = await dal.Get(active))
            {
                while (rdr.Read()) dataList.Add(GetRow(rdr));
                return dataList;
            }
        }

        /// <summary>
        /// Both columns are cast directly, so a DBNull id or name throws.
        /// </summary>
        private static InvoiceStatus GetRow(IDataRecord rw) => new InvoiceStatus
        {
            StatusId = (int)rw["StatusId"],
            StatusName = (string)rw["StatusName"]
        };
    }
}
