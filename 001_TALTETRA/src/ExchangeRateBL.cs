/*
 * Wraps IExchangeRateDAL. Writes become true when the returned key is positive, and reads map rows
 * through GetRow, disposing each reader before returning. Lookups by id, by date or for the
 * current rate read only the first row and return an empty ExchangeRate, with RateId 0, when none
 * is found; GetByStatus collects every row.
 */
namespace TALTETRA
{
    public class ExchangeRateBL : IExchangeRateBL
    {
        private readonly IExchangeRateDAL dal;
        public ExchangeRateBL(IExchangeRateDAL _dal)
        {
            dal = _dal;
        }
        /// <summary>
        /// The DAL turns no row or a NULL key into 0, so that case returns false.
        /// </summary>
        public async Task<bool> Save(ExchangeRate obj)
        {
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(ExchangeRate obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(ExchangeRate obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        public async Task<ExchangeRate> GetById(int rateId)
        {
            using (IDataReader rw = await dal.Get(rateId))
            {
                return rw.Read() ? GetRow(rw) : new ExchangeRate();
            }
        }
        public async Task<ExchangeRate> GetByDate(DateTime tradingDate)
        {
            using (IDataReader rw = await dal.Get(tradingDate))
            {
                return rw.Read() ? GetRow(rw) : new ExchangeRate();
            }
        }
        public async Task<List<ExchangeRate>> GetByStatus(bool active)
        {
            List<ExchangeRate> dataList = new List<ExchangeRate>();

            using (IDataReader rw = await dal.GetAll(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<ExchangeRate> GetCurrentRate()
        {
            using (IDataReader rw = await dal.Get())
            {
                return rw.Read() ? GetRow(rw) : new ExchangeRate();
            }
        }
        /// <summary>
        /// Only RateId, TradingDate and CrossRate are read, so fetched objects have Active false
        /// and null audit names. A NULL in any of these columns throws on the cast.
        /// </summary>
        private static ExchangeRate GetRow(IDataRecord rw)
        {
            ExchangeRate obj = new ExchangeRate()
            {
                RateId = (int)rw["RateId"],
                TradingDate = (DateTime)rw["TradingDate"],
                CrossRate = (decimal)rw["CrossRate"],
            };
            return obj;
        }
    }
}
