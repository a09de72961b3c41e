/*
 * Lists login statuses for the given bool active flag.
 */
namespace TALTETRA;

public interface ILoginStatusBL
{
    Task<List<LoginStatus>> GetByStatus(bool active);
}
