/*
 * Business contract to read, add, edit and change the status of fees.
 */
namespace TALTETRA;

public interface IFeeBL
{
    Task<Fee> GetById(int feeId);
    Task<List<Fee>> GetByStatus(bool active);
    Task<bool> Save(Fee obj);
    Task<bool> Update(Fee obj);
    Task<bool> UpdateStatus(Fee obj);
}
