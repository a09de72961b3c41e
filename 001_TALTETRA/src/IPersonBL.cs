/*
 * Save returns a nullable long; update and avatar change return bool.
 */
namespace TALTETRA;

public interface IPersonBL
{
    Task<List<Person>> GetUsers();
    Task<long?> Save(Person obj);
    Task<bool> Update(Person obj);
    Task<Person> GetById(long personId);
    Task<bool> UpdateAvatar(Person obj);
}
