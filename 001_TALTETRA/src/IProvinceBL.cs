/*
 * Province lookups by id, by active flag, or by country plus active flag; writes return bool.
 */
namespace TALTETRA;

public interface IProvinceBL
{
    Task<Province> GetById(int provinceId);
    Task<List<Province>> GetByStatus(bool active);
    Task<List<Province>> GetByCountry(int countryId, bool active);
    Task<bool> Save(Province obj);
    Task<bool> Update(Province obj);
    Task<bool> UpdateStatus(Province obj);
}
