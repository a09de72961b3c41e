/*
 * Declares role menu data access: readers for a role's menus and security matrix, and writes that
 * answer an int.
 */
namespace TALTETRA;

public interface IRoleMenuDAL
{
    Task<IDataReader> GetAll(int roleId);
    Task<IDataReader> GetSecurityMatrix(int roleId);
    Task<int> Remove(Guid roleMenuId);
    Task<int> Insert(RoleMenu obj);
    Task<int> InsertBulk(int roleId, string dataXml, string createdBy);
}
