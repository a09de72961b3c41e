/*
 * Runs the role stored procedures for RoleBL. Reads (all roles, one by id, or by active flag)
 * return an open reader that the caller must dispose; inserts, updates and status changes return
 * the procedure's scalar result as an int, which RoleBL turns into success when it is above zero.
 */
using Data.Access;
using TALTETRA.Config;
using System.Data;


namespace TALTETRA.DataAccessLayer
{
    public class RoleDAL : IRoleDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;
        public RoleDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> GetAll()
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Role_GetRoles");
        }

        /// <summary>
        /// Get is overloaded: an int argument selects by id, a bool argument selects by active
        /// flag, so the argument's type decides which procedure runs.
        /// </summary>
        public async Task<IDataReader> Get(int roleId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Role_GetById", roleId);
        }

        public async Task<IDataReader> Get(bool active)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Role_GetByStatus", active);
        }

        public async Task<int> Insert(Role obj)
        {
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Role_Insert",
                obj.RoleName,
                obj.RoleDescription,
                obj.ReadWrite,
                obj.UpdatedBy);
            // DBNull maps to 0; otherwise the scalar must be a boxed int or the unboxing throws
            // InvalidCastException.
            return result != DBNull.Value ? (int)result : 0;
        }

        public async Task<int> Set(Role obj)
        {
            // Same fields as Insert plus RoleId first; the arguments follow the procedure name in
            // this fixed order, so reordering them changes which value goes to which parameter.
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Role_Update",
                obj.RoleId,
                obj.RoleName,
                obj.RoleDescription,
                obj.ReadWrite,
                obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }

        public async Task<int> SetStatus(Role obj)
        {
            // Only RoleId, Active and UpdatedBy are sent; name and description are left untouched
            // by this call.
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Role_UpdateStatus",
                obj.RoleId,
                obj.Active,
                obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }
    }
}
