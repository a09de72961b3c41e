/*
 * Reads and writes document types by running named procedures through IDbHelper on the configured
 * connection, passing values by position in each procedure's declared order. Readers come back
 * open and unread for the caller to dispose, and writes return the procedure's integer key.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class DocumentTypeDAL : IDocumentTypeDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public DocumentTypeDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int documentTypeId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_DocumentType_GetById", documentTypeId));
        }

        /// <summary>
        /// Filters by both status and role id; both are positional, so active must stay first.
        /// </summary>
        public async Task<IDataReader> Get(bool active, int roleId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_DocumentType_GetByStatus", active, roleId));
        }

        public async Task<int> Insert(DocumentType obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_DocumentType_Insert", obj.DocumentTypeName, obj.CreatedBy));

            // No row or a NULL key gives 0, and a non-int key throws InvalidCastException on
            // unboxing.
            return key != DBNull.Value ? (int)key : 0;
        }

        /// <summary>
        /// Sends id, new name and updater; Active is changed only through SetStatus.
        /// </summary>
        public async Task<int> Set(DocumentType obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_DocumentType_Update", obj.DocumentTypeId, obj.DocumentTypeName, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(DocumentType obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_DocumentType_UpdateStatus", obj.DocumentTypeId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
