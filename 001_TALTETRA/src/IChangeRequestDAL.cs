using System;
using System.Data;
using System.Threading.Tasks;

namespace TALTETRA
{
    /// <summary>
    /// Change request data access; its ids are longs.
    /// </summary>
    public interface IChangeRequestDAL
    {
        /// <summary>
        /// Returns the new change request id as a long.
        /// </summary>
        Task<long> Insert(ChangeRequest obj);
        Task<int> Update(ChangeRequest obj);
        Task<int> UpdateStatus(ChangeRequest obj);
        Task<IDataReader> GetById(long changeRequestId);
        Task<IDataReader> GetPending();
        Task<IDataReader> GetByEntity(string entityType, long entityId);
        Task<IDataReader> GetByStatus(string status);
        /// <summary>
        /// The range is given by startDate and endDate; the search text narrows rows within the
        /// status.
        /// </summary>
        Task<IDataReader> GetByStatusFiltered(string status, string search, DateTime startDate, DateTime endDate);
    }
}
