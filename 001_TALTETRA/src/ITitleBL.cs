/*
 * Title operations: fetch by id or status, save, update and status change.
 */
namespace TALTETRA;

public interface ITitleBL
{
    Task<Title> GetById(int titleId);
    Task<List<Title>> GetByStatus(bool active);
    Task<bool> Save(Title obj);
    Task<bool> Update(Title obj);
    Task<bool> UpdateStatus(Title obj);
}
