/*
 * Raw phone reads per institution or across all, plus a single insert.
 */
namespace TALTETRA;

using System.Data;

public interface IInstitutionPhoneDAL
{
    Task<IDataReader> GetAll(int institutionId);
    Task<int> Insert(InstitutionPhone obj);
    Task<IDataReader> GetAllPhones();
}
