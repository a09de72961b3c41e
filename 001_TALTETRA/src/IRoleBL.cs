/*
 * Role operations: fetch by id, all or by status, and save, update or change status.
 */
namespace TALTETRA;

public interface IRoleBL
{
    Task<Role> GetById(int roleId);
    Task<List<Role>> GetRoles();
    Task<List<Role>> GetByStatus(bool active);
    Task<bool> Save(Role obj);
    Task<bool> Update(Role obj);
    Task<bool> UpdateStatus(Role obj);
}
