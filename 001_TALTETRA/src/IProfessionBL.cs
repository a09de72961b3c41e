/*
 * Profession lookups by id or active flag, with writes that return bool.
 */
namespace TALTETRA;

public interface IProfessionBL
{
    Task<Profession> GetById(int professionId);
    Task<List<Profession>> GetByStatus(bool active);
    Task<bool> Save(Profession obj);
    Task<bool> Update(Profession obj);
    Task<bool> UpdateStatus(Profession obj);
}
