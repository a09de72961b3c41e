/*
 * Wraps the document-category data layer so callers get DocumentCategory objects and boolean
 * outcomes instead of readers and counts. Every read passes its rows through the same private
 * mapper.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class DocumentCategoryBL : IDocumentCategoryBL
    {
        private readonly IDocumentCategoryDAL dal;
        public DocumentCategoryBL(IDocumentCategoryDAL _dal)
        {
            dal = _dal;
        }
        public async Task<DocumentCategory> GetById(int categoryId)
        {
            using (IDataReader rw = await dal.Get(categoryId))
            {
                // When the id matches nothing, a default DocumentCategory with CategoryId 0 is
                // returned rather than null.
                return rw.Read() ? GetRow(rw) : new DocumentCategory();
            }
        }
        public async Task<List<DocumentCategory>> GetByStatus(bool active)
        {
            // The list is built completely before the using block disposes the reader, so no open
            // reader ever leaves this method.
            List<DocumentCategory> dataList = new List<DocumentCategory>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<bool> Save(DocumentCategory obj)
        {
            // A positive count means success; zero or a negative value gives false.
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(DocumentCategory obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(DocumentCategory obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        private static DocumentCategory GetRow(IDataRecord rw)
        {
            // Each cast expects a non-null value of exactly that type, so a DBNull category name
            // throws InvalidCastException.
            DocumentCategory obj = new DocumentCategory()
            {
                CategoryId = (int)rw["CategoryId"],
                CategoryName = (string)rw["CategoryName"],
            };
            return obj;
        }
    }
}
