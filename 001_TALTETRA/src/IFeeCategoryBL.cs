/*
 * Business contract to fetch fee categories by id or status and to save, update or change status.
 */
namespace TALTETRA;

public interface IFeeCategoryBL
{
    Task<FeeCategory> GetById(int categoryId);
    Task<List<FeeCategory>> GetByStatus(bool active);
    Task<bool> Save(FeeCategory obj);
    Task<bool> Update(FeeCategory obj);
    Task<bool> UpdateStatus(FeeCategory obj);
}
