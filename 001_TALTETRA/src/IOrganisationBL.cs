/*
 * Organisation save, update, list-all and lookup by int id.
 */
namespace TALTETRA;

public interface IOrganisationBL
{
    Task<bool> Save(Organisation obj);
    Task<bool> Update(Organisation obj);
    Task<List<Organisation>> GetAll();
    Task<Organisation> GetById(int organisationId);
}
