/*
 * Maps CouncilDAL readers to Council objects and DAL integer results to success flags, disposing
 * each reader through a using block. A lookup by id returns a blank Council when nothing matches.
 * Status lists are empty rather than null when no rows come back.
 */
using System.Data;

namespace TALTETRA
{
    public class CouncilBL : ICouncilBL
    {
        private readonly ICouncilDAL dal;

        public CouncilBL(ICouncilDAL _dal)
        {
            dal = _dal;
        }

        public async Task<Council> GetById(int councilId)
        {
            using (var rd = await dal.Get(councilId))
            {
                if (rd.Read())
                {
                    return GetRow(rd);
                }
            }

            return new Council();
        }

        public async Task<List<Council>> GetByStatus(bool active)
        {
            var dataList = new List<Council>();
            using (var rd = await dal.Get(active))
            {
                while (rd.Read())
                {
                    dataList.Add(GetRow(rd));
                }

                return dataList;
            }
        }

        public async Task<bool> Save(Council obj)
        {
            // A positive key means success; 0, which comes from a DBNull result, means failure.
            return (await dal.Insert(obj)) > 0 ? true : false;
        }

        public async Task<bool> Update(Council obj)
        {
            return (await dal.Set(obj)) > 0 ? true : false;
        }

        public async Task<bool> UpdateStatus(Council obj)
        {
            return (await dal.SetStatus(obj)) > 0 ? true : false;
        }

        /// <summary>
        /// CouncilId and CouncilName must be non-null or the casts throw, while a missing
        /// CouncilCode becomes string.Empty. Active is not read, so it stays false on mapped
        /// councils.
        /// </summary>
        private static Council GetRow(IDataRecord rw)
        {
            var obj = new Council()
            {
                CouncilId = (int)rw["CouncilId"],
                CouncilName = (string)rw["CouncilName"],
                CouncilCode = rw["CouncilCode"] != DBNull.Value ? (string)rw["CouncilCode"] : string.Empty
            };

            return obj;
        }
    }
}
