/*
 * Reads and writes document categories by running named procedures through IDbHelper on the
 * configured connection. Values are passed by position, so argument order must match each
 * procedure's declaration. Get methods return open, unread readers that the caller must dispose.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class DocumentCategoryDAL : IDocumentCategoryDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public DocumentCategoryDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int categoryId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_DocumentCategory_GetById", categoryId));
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_DocumentCategory_GetByStatus", active));
        }

        /// <summary>
        /// Sends only name and creator; id and Active are not passed.
        /// </summary>
        public async Task<int> Insert(DocumentCategory obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_DocumentCategory_Insert", obj.CategoryName, obj.CreatedBy));

            // No row or a NULL key gives 0, and a non-int key such as a bigint throws
            // InvalidCastException on unboxing.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(DocumentCategory obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_DocumentCategory_Update", obj.CategoryId, obj.CategoryName, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        /// <summary>
        /// Sends id, the Active flag and the updater, in that order.
        /// </summary>
        public async Task<int> SetStatus(DocumentCategory obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_DocumentCategory_UpdateStatus", obj.CategoryId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
