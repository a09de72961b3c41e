/*
 * Maps fee category readers from IFeeCategoryDAL into FeeCategory objects and turns write keys
 * into success flags. GetById reads the first row and returns an empty object, with CategoryId 0,
 * if there is none. GetByStatus collects all rows, and readers are disposed before returning.
 */
namespace TALTETRA
{
    public class FeeCategoryBL : IFeeCategoryBL
    {
        private readonly IFeeCategoryDAL dal;
        public FeeCategoryBL(IFeeCategoryDAL _dal)
        {
            dal = _dal;
        }
        public async Task<FeeCategory> GetById(int categoryId)
        {
            using (IDataReader rw = await dal.Get(categoryId))
            {
                return rw.Read() ? GetRow(rw) : new FeeCategory();
            }
        }
        public async Task<List<FeeCategory>> GetByStatus(bool active)
        {
            List<FeeCategory> dataList = new List<FeeCategory>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        /// <summary>
        /// A zero key, which the DAL returns for no row or NULL, gives false.
        /// </summary>
        public async Task<bool> Save(FeeCategory obj)
        {
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(FeeCategory obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(FeeCategory obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        /// <summary>
        /// Only id and name are read, so Active comes back false; a NULL name throws on the
        /// (string) cast.
        /// </summary>
        private static FeeCategory GetRow(IDataRecord rw)
        {
            FeeCategory obj = new FeeCategory()
            {
                CategoryId = (int)rw["CategoryId"],
                CategoryName = (string)rw["CategoryName"],
            };
            return obj;
        }
    }
}
