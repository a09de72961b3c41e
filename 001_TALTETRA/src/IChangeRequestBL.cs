/*
 * Declares the business-layer contract for change requests. Save yields a long, the other writes
 * yield a bool, and reads return ChangeRequest objects or lists, looked up by id, entity type and
 * id, or status.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TALTETRA.Dto;

namespace TALTETRA
{
    public interface IChangeRequestBL
    {
        Task<long> Save(ChangeRequest obj);
        Task<bool> Update(ChangeRequest obj);
        Task<bool> UpdateStatus(ChangeRequest obj);
        Task<ChangeRequest> GetById(long changeRequestId);
        Task<List<ChangeRequest>> GetPending();
        Task<List<ChangeRequest>> GetByEntity(string entityType, long entityId);
        Task<List<ChangeRequest>> GetByStatus(string status);
        Task<bool> ApplyChanges(long changeRequestId);
        Task<bool> UpdateContactPhone(ContactPhoneInputDto phoneInput, string updatedBy);
        Task<bool> UpdateContactEmail(ContactEmailInputDto emailInput, string updatedBy);
        /// <summary>
        /// Narrows a status lookup by search text and a start and end date, with the same
        /// parameters as IChangeRequestDAL.GetByStatusFiltered.
        /// </summary>
        Task<List<ChangeRequest>> GetByStatusFiltered(string status, string search, DateTime startDate, DateTime endDate);
    }
}
