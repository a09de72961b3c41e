/*
 * Raw phone type rows for the given active flag.
 */
namespace TALTETRA;

using System.Data;

public interface IPhoneTypeDAL
{
    Task<IDataReader> Get(bool active);
}
