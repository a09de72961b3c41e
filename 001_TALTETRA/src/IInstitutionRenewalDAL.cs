/*
 * Supplies raw renewal rows as an IDataReader, either all of them or filtered by practitioner id.
 */
namespace TALTETRA;

using System.Data;

public interface IInstitutionRenewalDAL
{
    Task<IDataReader> GetAll();
    Task<IDataReader> GetAll(long practitionerId);
}
