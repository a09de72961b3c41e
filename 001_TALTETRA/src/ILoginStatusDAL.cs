/*
 * Raw login status rows for the given active flag.
 */
namespace TALTETRA;

using System.Data;

public interface ILoginStatusDAL
{
    Task<IDataReader> Get(bool active);
}
