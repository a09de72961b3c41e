/*
 * Returns the races for an active flag, copying each reader row into a Race through GetRow and
 * disposing the reader afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class RaceBL : IRaceBL
    {
        private readonly IRaceDAL dal;
        public RaceBL(IRaceDAL _dal)
        {
            dal = _dal;
        }        
        public async Task<List<Race>> GetByStatus(bool active)
        {
            List<Race> dataList = new List<Race>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        private static Race GetRow(IDataRecord rw)
        {
            // Four columns are read with direct casts. Active must be a boolean column, and a NULL
            // in any of them throws InvalidCastException.
            return new Race()
            {
                Active = (bool)rw["Active"],
                RaceId = (int)rw["RaceId"],
                RaceName = (string)rw["RaceName"],
                RaceCode = (string)rw["RaceCode"],
            };
        }
    }
}
