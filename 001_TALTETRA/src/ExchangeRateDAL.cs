/*
 * Sends exchange rate reads and writes to named procedures through IDbHelper on the configured
 * connection, passing values by position. Writes return the procedure's integer key, or 0 when it
 * yields no row or NULL. Reads return open readers that the caller must dispose.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class ExchangeRateDAL : IExchangeRateDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public ExchangeRateDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        /// <summary>
        /// TradingDate goes as a DateTime; DbHelper converts it to whatever type the procedure
        /// declares for that argument.
        /// </summary>
        public async Task<int> Insert(ExchangeRate obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_ExchangeRate_Insert", obj.TradingDate, obj.CrossRate, obj.CreatedBy));

            // Unboxing to int throws InvalidCastException if the procedure returns a non-int key.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(ExchangeRate obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_ExchangeRate_Update", obj.RateId, obj.TradingDate, obj.CrossRate, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(ExchangeRate obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_ExchangeRate_UpdateStatus", obj.RateId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<IDataReader> Get(int rateId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_ExchangeRate_GetById", rateId));
        }

        public async Task<IDataReader> Get(DateTime tradingDate)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_ExchangeRate_GetByDate", tradingDate));
        }

        public async Task<IDataReader> GetAll(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_ExchangeRate_GetByStatus", active));
        }

        /// <summary>
        /// No values are passed, so the call becomes SELECT * FROM Proc_ExchangeRate_GetCurrent()
        /// and the procedure alone picks the row.
        /// </summary>
        public async Task<IDataReader> Get()
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_ExchangeRate_GetCurrent"));
        }
    }
}
