/*
 * Runs the bank account stored procedures through IDbHelper with the connection string from
 * IAppConfig. Insert, Set and SetStatus return the procedure's scalar as an int, with DBNull
 * turned into 0. The three readers are returned open for the caller to read and dispose. The
 * GetAll overloads differ in scope: one filters by active flag alone, the other also by
 * organisation.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA
{
    public class BankAccountDAL : IBankAccountDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public BankAccountDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<int> Insert(BankAccount obj)
        {
            // BankAccountId is not sent. The values go in by position, so their order has to match
            // the procedure.
            object val = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_BankAccount_Insert", obj.OrganisationId, obj.AccountTypeId, obj.BankId, obj.AccountName, obj.AccountNumber, obj.BranchName, obj.BranchCode, obj.CreatedBy);

            return (val != DBNull.Value) ? (int)val : 0;
        }

        public async Task<int> Set(BankAccount obj)
        {
            object val = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_BankAccount_Update", obj.BankAccountId, obj.OrganisationId, obj.AccountTypeId, obj.BankId, obj.AccountName, obj.AccountNumber, obj.BranchName, obj.BranchCode, obj.UpdatedBy);

            return (val != DBNull.Value) ? (int)val : 0;
        }

        public async Task<int> SetStatus(BankAccount obj)
        {
            // Only the id, the active flag and the updater are sent.
            object val = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_BankAccount_UpdateStatus", obj.BankAccountId, obj.Active, obj.UpdatedBy);

            return (val != DBNull.Value) ? (int)val : 0;
        }

        public async Task<IDataReader> GetAll(bool active)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_BankAccount_GetByStatus", active);
        }
        /// <summary>
        /// Both the organisation id and the active flag go to the procedure, in that order.
        /// </summary>
        public async Task<IDataReader> GetAll(int organisationId, bool active)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_BankAccount_GetByOrgId", organisationId, active);
        }

        public async Task<IDataReader> Get(int bankAccountId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_BankAccount_GetById", bankAccountId);
        }
    }
}
