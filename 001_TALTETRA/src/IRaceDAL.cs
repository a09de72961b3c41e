/*
 * Raw race rows for the given active flag.
 */
namespace TALTETRA;

using System.Data;

public interface IRaceDAL
{
    Task<IDataReader> Get(bool active);
}
