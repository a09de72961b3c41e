/*
 * Raw organisation address reads, plus insert and update returning int.
 */
namespace TALTETRA;

using System.Data;

public interface IOrganisationAddressDAL
{
    Task<IDataReader> GetAll(int organisationId);
    Task<int> Insert(OrganisationAddress obj);
    Task<int> Set(OrganisationAddress obj);
}
