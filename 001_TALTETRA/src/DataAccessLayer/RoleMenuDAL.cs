/*
 * Reads and changes role-to-menu links through stored procedures. The lookups hand back an open
 * IDataReader that the caller owns and must dispose. The write methods run ExecuteScalar and turn
 * the single returned value into an int.
 */
using Data.Access;
using TALTETRA.Config;
using System.Data;

namespace TALTETRA.DataAccessLayer
{
    public class RoleMenuDAL : IRoleMenuDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public RoleMenuDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> GetAll(int roleId)
        {
            // The reader is returned still open, so disposing it is the caller's job, as
            // InstitutionRenewalBL does with its using blocks.
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_RoleMenu_GetByRoleId", roleId);
        }

        public async Task<IDataReader> GetSecurityMatrix(int roleId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_RoleMenu_GetRoleSecurityMatrix", roleId);
        }

        public async Task<int> Remove(Guid roleMenuId)
        {
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_RoleMenu_Delete",
                roleMenuId);
            // A DBNull scalar becomes 0, so callers can treat 0 as nothing done. Any other value
            // must already be a boxed int, or the cast throws.
            return result != DBNull.Value ? (int)result : 0;
        }

        public async Task<int> Insert(RoleMenu obj)
        {
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_RoleMenu_Insert",
                obj.RoleId,
                obj.MenuId,
                obj.CreatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }

        /// <summary>
        /// Adds many menus for one role in a single call. The menu list travels as one XML string
        /// instead of one call per menu.
        /// </summary>
        public async Task<int> InsertBulk(int roleId, string dataXml, string createdBy)
        {
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_RoleMenu_InsertBulk",
                roleId,
                dataXml,
                createdBy);
            return result != DBNull.Value ? (int)result : 0;
        }
    }
}
