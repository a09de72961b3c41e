/*
 * Raw person email rows, per person or across all, plus insert.
 */
namespace TALTETRA;

using System.Data;

public interface IPersonEmailDAL
{
    Task<IDataReader> GetAll(long personId);
    Task<IDataReader> GetAllContactEmails();
    Task<int> Insert(PersonEmail obj);
}
