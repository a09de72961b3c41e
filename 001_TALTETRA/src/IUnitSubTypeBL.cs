/*
 * Declares the business operations for unit sub-types: fetch by id or active flag, save, update
 * and change status.
 */
namespace TALTETRA;

public interface IUnitSubTypeBL
{
    Task<UnitSubType> GetById(int unitSubTypeId);
    Task<List<UnitSubType>> GetByStatus(bool active);
    Task<bool> Save(UnitSubType obj);
    Task<bool> Update(UnitSubType obj);
    Task<bool> UpdateStatus(UnitSubType obj);
}
