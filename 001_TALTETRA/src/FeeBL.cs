/*
 * Maps fee readers from IFeeDAL into Fee objects and turns write keys into success flags. Single
 * lookups read the first row only and return an empty Fee, with FeeId 0, when nothing matches.
 * Status lookups collect every row, and each reader is disposed before returning.
 */
namespace TALTETRA
{
    public class FeeBL : IFeeBL
    {
        private readonly IFeeDAL dal;
        public FeeBL(IFeeDAL _dal)
        {
            dal = _dal;
        }
        public async Task<Fee> GetById(int feeId)
        {
            using (IDataReader rw = await dal.Get(feeId))
            {
                return rw.Read() ? GetRow(rw) : new Fee();
            }
        }
        public async Task<List<Fee>> GetByStatus(bool active)
        {
            List<Fee> dataList = new List<Fee>();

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
        /// True only when the DAL returns a positive key; no row or a NULL key becomes 0 and so
        /// false.
        /// </summary>
        public async Task<bool> Save(Fee obj)
        {
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(Fee obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(Fee obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        /// <summary>
        /// DisplayText is cast with (string), so a NULL throws InvalidCastException; Active and the
        /// audit names are not read.
        /// </summary>
        private static Fee GetRow(IDataRecord rw)
        {
            Fee obj = new Fee()
            {
                FeeId = (int)rw["FeeId"],
                CategoryId = (int)rw["CategoryId"],
                CurrencyId = (int)rw["CurrencyId"],
                InstitutionClassId = (int)rw["InstitutionClassId"],
                InstitutionSubTypeId = (int)rw["InstitutionSubTypeId"],
                UnitSubTypeId = (int)rw["UnitSubTypeId"],
                DisplayText = (string)rw["DisplayText"],
            };
            return obj;
        }
    }
}
