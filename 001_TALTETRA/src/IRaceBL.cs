/*
 * Lists race entries for the given active flag.
 */
namespace TALTETRA;

public interface IRaceBL
{
    Task<List<Race>> GetByStatus(bool active);
}
