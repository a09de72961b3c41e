/*
 * Practitioner status lookups by id or active flag; writes return bool.
 */
namespace TALTETRA;

public interface IPractitionerStatusBL
{
    Task<PractitionerStatus> GetById(int statusId);
    Task<List<PractitionerStatus>> GetByStatus(bool active);
    Task<bool> Save(PractitionerStatus obj);
    Task<bool> Update(PractitionerStatus obj);
    Task<bool> UpdateStatus(PractitionerStatus obj);
}
