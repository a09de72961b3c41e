/*
 * Role service over RoleDAL: reads one role, all roles or roles by active flag into Role objects,
 * and turns each write's int result into a bool. Every reader is consumed inside a using block and
 * disposed before returning.
 */
using TALTETRA.DataAccessLayer;
using System.Collections.Generic;
using System.Data;


namespace TALTETRA
{
    public class RoleBL : IRoleBL
    {
        private readonly IRoleDAL dal;

        public RoleBL(IRoleDAL _dal)
        {
            dal = _dal;
        }

        public async Task<Role> GetById(int roleId)
        {
            using (IDataReader dRow = await dal.Get(roleId))
            {
                // A missing id gives an empty Role with RoleId 0, not null.
                return dRow.Read() ? GetRow(dRow) : new Role();
            }
        }

        public async Task<List<Role>> GetRoles()
        {
            List<Role> dataList = new List<Role>();
            using (IDataReader dRow = await dal.GetAll())
            {
                while (dRow.Read())
                {
                    dataList.Add(GetRow(dRow));
                }
                return dataList;
            }
        }

        public async Task<List<Role>> GetByStatus(bool active)
        {
            List<Role> dataList = new List<Role>();
            using (IDataReader dRow = await dal.Get(active))
            {
                while (dRow.Read())
                {
                    dataList.Add(GetRow(dRow));
                }
                return dataList;
            }
        }

        public async Task<bool> Save(Role obj)
        {
            // True only when the procedure's scalar is above zero; DBNull becomes 0 in the data
            // layer and so returns false.
            return await dal.Insert(obj) > 0;
        }

        public async Task<bool> Update(Role obj)
        {
            return await dal.Set(obj) > 0;
        }

        public async Task<bool> UpdateStatus(Role obj)
        {
            return await dal.SetStatus(obj) > 0;
        }

        /// <summary>
        /// Maps four columns; Active and audit fields stay at their defaults. ReadWrite is parsed
        /// from its text form, so only "True" or "False" succeeds, and a DBNull in RoleId or
        /// RoleName throws on the cast.
        /// </summary>
        private static Role GetRow(IDataRecord rw)
        {
            return new Role()
            {
                ReadWrite = Convert.ToBoolean(rw["ReadWrite"].ToString()),
                RoleId = (int)rw["RoleId"],
                RoleName = (string)rw["RoleName"],
                RoleDescription = rw["RoleDescription"] != DBNull.Value ? rw["RoleDescription"].ToString() : string.Empty,
            };
        }
    }
}
