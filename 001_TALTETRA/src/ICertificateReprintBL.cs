using System.Collections.Generic;
using System.Threading.Tasks;

namespace TALTETRA
{
    /// <summary>
    /// Interface Definition for Certificate Reprint Business Logic class
    /// </summary>
    public interface ICertificateReprintBL
    {
        /// <summary>
        /// Returns the reprint queue as typed entries.
        /// </summary>
        Task<List<CertificateReprint>> GetReprintQueue();
        /// <summary>
        /// Authorises a reprint of a certificate and records who authorised it.
        /// </summary>
        Task<int> AuthoriseReprint(int certificateId, string authorisedBy);
        /// <summary>
        /// Needs the reprint id that comes from the queue.
        /// </summary>
        Task<int> PrintCertificate(int reprintId, string printedBy);
    }
}
