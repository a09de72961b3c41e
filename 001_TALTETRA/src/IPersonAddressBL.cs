/*
 * Reads a person's addresses as Address items and saves one.
 */
namespace TALTETRA;

public interface IPersonAddressBL
{
    Task<List<Address>> GetAddress(long personId);
    Task<bool> Save(PersonAddress obj);
}
