/*
 * Raw profession reads by id or active flag; writes return int.
 */
namespace TALTETRA;

using System.Data;

public interface IProfessionDAL
{
    Task<IDataReader> Get(int professionId);
    Task<IDataReader> Get(bool active);
    Task<int> Insert(Profession obj);
    Task<int> Set(Profession obj);
    Task<int> SetStatus(Profession obj);
}
