/*
 * Turns rows from the role-menu data layer into RoleMenu objects and forwards writes to that
 * layer, reporting each write as a bool. Both read methods open a reader, map every row through
 * GetAccessRow and dispose the reader when the using block ends. The write methods treat any
 * positive affected-record count as success.
 */
using System.Data;

namespace TALTETRA;

public class RoleMenuBL(IRoleMenuDAL _dal) : IRoleMenuBL
{
    private readonly IRoleMenuDAL dal = _dal;

    public async Task<List<RoleMenu>> GetMenuAccess(int roleId)
    {
        var dataList = new List<RoleMenu>();

        // The using block disposes the reader even if mapping a row throws; the list is built in
        // full before the return.
        using (var rdr = await dal.GetAll(roleId))
        {
            while (rdr.Read())
            {
                dataList.Add(GetAccessRow(rdr));
            }

            return dataList;
        }
    }

    /// <summary>
    /// Same row mapping as GetMenuAccess, but reads through GetSecurityMatrix, so the rows returned depend
    /// on that call rather than GetAll.
    /// </summary>
    public async Task<List<RoleMenu>> GetSecurityMatrix(int roleId)
    {
        var dataList = new List<RoleMenu>();

        using (var rdr = await dal.GetSecurityMatrix(roleId))
        {
            while (rdr.Read())
            {
                dataList.Add(GetAccessRow(rdr));
            }

            return dataList;
        }
    }

    public async Task<bool> Delete(Guid roleMenuId)
    {
        var recordsAffected = await dal.Remove(roleMenuId);
        // A count of zero or less gives false, so a missing id is reported as failure rather than
        // an exception.
        return recordsAffected > 0;
    }

    public async Task<bool> Save(RoleMenu obj)
    {
        var recordsAffected = await dal.Insert(obj);
        return recordsAffected > 0;
    }

    /// <summary>
    /// dataXml is handed to the data layer as it is; this method neither checks nor parses it.
    /// </summary>
    public async Task<bool> SaveBulk(int roleId, string dataXml, string createdBy)
    {
        var recordsAffected = await dal.InsertBulk(roleId, dataXml, createdBy);
        return recordsAffected > 0;
    }

    /// <summary>
    /// A null RoleMenuId means the role has no access: AccessAllowed is false, and ActionName,
    /// Controller and NavigationUrl become empty while display fields such as MenuLabel keep their
    /// values. For example, Controller "Home" with RoleMenuId null gives "", and with a RoleMenuId
    /// gives "home". MenuId, MenuCaption and Position are read with no DBNull check, so a null in
    /// any of them throws.
    /// </summary>
    private static RoleMenu GetAccessRow(IDataRecord rw)
    {
        return new RoleMenu
        {
            MenuId = (int)rw["MenuId"],
            RoleMenuId = rw["RoleMenuId"] == DBNull.Value ? null : (Guid)rw["RoleMenuId"],
            AccessAllowed = (rw["RoleMenuId"] != DBNull.Value),
            Menu = new ApplicationMenu
            {
                ActionName = (rw["ActionName"] != DBNull.Value) && (rw["RoleMenuId"] != DBNull.Value) ? ((string)rw["ActionName"]).ToLower() : string.Empty,
                Controller = (rw["Controller"] != DBNull.Value) && (rw["RoleMenuId"] != DBNull.Value) ? ((string)rw["Controller"]).ToLower() : string.Empty,
                CssClass = rw["CssClass"] != DBNull.Value ? (string)rw["CssClass"] : string.Empty,
                DefaultIcon = rw["DefaultIcon"] != DBNull.Value ? (string)rw["DefaultIcon"] : string.Empty,
                HighLight = rw["HighLight"] != DBNull.Value ? Convert.ToBoolean(rw["HighLight"].ToString()) : null,
                MenuImage = rw["MenuImage"] != DBNull.Value ? rw["MenuImage"].ToString() : string.Empty,
                MenuLabel = rw["MenuLabel"] != DBNull.Value ? rw["MenuLabel"].ToString() : string.Empty,
                MenuBadge = rw["MenuBadge"] != DBNull.Value ? rw["MenuBadge"].ToString() : string.Empty,
                MenuCaption = (string)rw["MenuCaption"],
                MenuDescription = rw["MenuDescription"] != DBNull.Value ? rw["MenuDescription"].ToString() : string.Empty,
                NavigationUrl = (rw["NavigationUrl"] != DBNull.Value) && (rw["RoleMenuId"] != DBNull.Value) ? (string)rw["NavigationUrl"] : string.Empty,
                OnMouseOutIcon = rw["OnMouseOutIcon"] != DBNull.Value ? rw["OnMouseOutIcon"].ToString() : string.Empty,
                ParentId = rw["ParentId"] == DBNull.Value ? null : (int)rw["ParentId"],
                Position = Convert.ToInt16(rw["Position"].ToString())
            }
        };
    }
}
