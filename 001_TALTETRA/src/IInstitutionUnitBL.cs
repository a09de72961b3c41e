/*
 * Units use long ids: Save returns a long, while update and status change return bool.
 */
namespace TALTETRA;

public interface IInstitutionUnitBL
{
    Task<long> Save(InstitutionUnit obj);
    Task<bool> Update(InstitutionUnit obj);
    Task<InstitutionUnit> GetById(long unitId);
    Task<bool> UpdateStatus(InstitutionUnit obj);
    Task<List<InstitutionUnit>> GetInstitutionUnits(int institutionId);
}
