/*
 * Reads login rows by a PersonLogin; Set, SetStatus and UpdateUsername return int.
 */
namespace TALTETRA;

using System.Data;

public interface IPersonLoginDAL
{
    Task<IDataReader> Get(PersonLogin obj);
    Task<int> Set(PersonLogin obj);
    Task<int> SetStatus(PersonLogin obj);
    Task<int> UpdateUsername(long personId, string newUsername, string updatedBy);
}
