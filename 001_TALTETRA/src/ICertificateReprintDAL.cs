using System.Data;
using System.Threading.Tasks;

namespace TALTETRA
{
    /// <summary>
    /// Certificate Reprint DAL Interface for data access layer
    /// </summary>
    public interface ICertificateReprintDAL
    {
        /// <summary>
        /// Reprint queue, read by ICertificateReprintBL.GetReprintQueue.
        /// </summary>
        Task<IDataReader> GetCertificateQueue();
        /// <summary>
        /// Takes a certificate id, whereas PrintCertificate takes a reprint id.
        /// </summary>
        Task<int> AuthoriseReprint(int certificateId, string authorisedBy);
        /// <summary>
        /// Keyed by the reprint id, not the certificate id.
        /// </summary>
        Task<int> PrintCertificate(int reprintId, string printedBy);
    }
}
