/*
 * Reads an institution's addresses as a raw reader and inserts one address.
 */
namespace TALTETRA;

using System.Data;
using TALTETRA.Dto;

public interface IInstitutionAddressDAL
{
    Task<IDataReader> GetAll(int institutionId);
    Task<int> Insert(InstitutionAddress obj);
}
