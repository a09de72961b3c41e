/*
 * Get overloads read by status id or active flag; writes return int.
 */
namespace TALTETRA;

using System.Data;

public interface IPractitionerStatusDAL
{
    Task<IDataReader> Get(int statusId);
    Task<IDataReader> Get(bool active);
    Task<int> Insert(PractitionerStatus obj);
    Task<int> Set(PractitionerStatus obj);
    Task<int> SetStatus(PractitionerStatus obj);
}
