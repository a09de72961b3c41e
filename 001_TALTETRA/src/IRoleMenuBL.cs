/*
 * Role menu access per role: two reads, delete by Guid, and single or XML bulk save.
 */
namespace TALTETRA;

public interface IRoleMenuBL
{
    Task<List<RoleMenu>> GetMenuAccess(int roleId);
    Task<List<RoleMenu>> GetSecurityMatrix(int roleId);
    Task<bool> Delete(Guid roleMenuId);
    Task<bool> Save(RoleMenu obj);
    Task<bool> SaveBulk(int roleId, string dataXml, string createdBy);
}
