/*
 * Reads and writes document types through the injected data layer. The list read is filtered by
 * both an active flag and a role id. All rows pass through one mapper before being returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class DocumentTypeBL : IDocumentTypeBL
    {
        private readonly IDocumentTypeDAL dal;
        public DocumentTypeBL(IDocumentTypeDAL _dal)
        {
            dal = _dal;
        }
        public async Task<DocumentType> GetById(int documentTypeId)
        {
            using (IDataReader rw = await dal.Get(documentTypeId))
            {
                // An unmatched id yields a default DocumentType with DocumentTypeId 0, never null.
                return rw.Read() ? GetRow(rw) : new DocumentType();
            }
        }
        public async Task<List<DocumentType>> GetByStatus(bool active, int roleId)
        {
            List<DocumentType> dataList = new List<DocumentType>();

            // Both filters go to the data layer unchanged. Any narrowing by role happens there,
            // not here.
            using (IDataReader rw = await dal.Get(active, roleId))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<bool> Save(DocumentType obj)
        {
            // An insert count above zero becomes true; anything else becomes false.
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(DocumentType obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(DocumentType obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        private static DocumentType GetRow(IDataRecord rw)
        {
            // Only id and name are copied. A DBNull in either column throws on the cast.
            DocumentType obj = new DocumentType()
            {
                DocumentTypeId = (int)rw["DocumentTypeId"],
                DocumentTypeName = (string)rw["DocumentTypeName"],
            };
            return obj;
        }
    }
}
