/*
 * Loads an invoice's line items through the item DAL and maps each row into an InvoiceItem.
 */
using System.Data;

namespace TALTETRA
{
    public class InvoiceItemBL : IInvoiceItemBL
    {
        private readonly IInvoiceItemDAL dal;

        public InvoiceItemBL(IInvoiceItemDAL _dal)
        {
            dal = _dal;
        }

        /// <summary>
        /// Returns an empty list when the invoice has no items. The reader is disposed after the
        /// loop.
        /// </summary>
        public async Task<List<InvoiceItem>> GetAll(long invoiceId)
        {
            var dataList = new List<InvoiceItem>();
            using (IDataReader rdr = await dal.GetAll(invoiceId))
            {
                while (rdr.Read()) dataList.Add(GetRow(rdr));
                return dataList;
            }
        }

        /// <summary>
        /// Only ItemCode tolerates DBNull and becomes empty. Every other column is cast directly
        /// and throws on DBNull. The created and updated fields are left unset.
        /// </summary>
        private static InvoiceItem GetRow(IDataRecord rw) => new InvoiceItem
        {
            InvoiceId = (long)rw["InvoiceId"],
            InvoiceItemId = (Guid)rw["InvoiceItemId"],
            ItemCode = rw["ItemCode"] != DBNull.Value ? (string)rw["ItemCode"] : string.Empty,
            ItemDescription = (string)rw["ItemDescription"],
            Quantity = (decimal)rw["Quantity"],
            UnitPrice = (decimal)rw["UnitPrice"],
            TotalExcludingVAT = (decimal)rw["TotalExcludingVAT"],
            TotalIncludingVAT = (decimal)rw["TotalIncludingVAT"]
        };
    }
}
