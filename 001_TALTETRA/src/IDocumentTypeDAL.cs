/*
 * Data-access contract for document types: reads return an IDataReader, writes return an int, and
 * the list query takes a role id.
 */
using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA
{
    public interface IDocumentTypeDAL
    {
        Task<IDataReader> Get(int documentTypeId);
        Task<IDataReader> Get(bool active, int roleId);
        Task<int> Insert(DocumentType obj);
        Task<int> Set(DocumentType obj);
        Task<int> SetStatus(DocumentType obj);
    }
}
