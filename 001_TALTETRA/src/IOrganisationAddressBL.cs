/*
 * Reads an organisation's addresses as Address items; save and update return bool.
 */
namespace TALTETRA;

public interface IOrganisationAddressBL
{
    Task<List<Address>> GetAll(int organisationId);
    Task<bool> Save(OrganisationAddress obj);
    Task<bool> Update(OrganisationAddress obj);
}
