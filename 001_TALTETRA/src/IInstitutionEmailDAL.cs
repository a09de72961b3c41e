/*
 * Raw institution email reads, per institution or across all, plus insert.
 */
namespace TALTETRA;

using System.Data;

public interface IInstitutionEmailDAL
{
    Task<IDataReader> GetAll(int institutionId);
    Task<int> Insert(InstitutionEmail obj);
    Task<IDataReader> GetAll();
}
