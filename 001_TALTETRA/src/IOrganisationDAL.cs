/*
 * Organisation insert and update return int; reads return raw IDataReader rows.
 */
namespace TALTETRA;

using System.Data;

public interface IOrganisationDAL
{
    Task<int> Insert(Organisation obj);
    Task<int> Set(Organisation obj);
    Task<IDataReader> GetAll();
    Task<IDataReader> Get(int organisationId);
}
