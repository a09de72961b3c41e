using System.Data;
using TALTETRA.Dto;
using Microsoft.Data.SqlClient;

namespace TALTETRA
{
    /// <summary>
    /// Exchange rate data access; Get is overloaded on int, DateTime and no argument.
    /// </summary>
    public interface IExchangeRateDAL
    {
        /// <summary>
        /// inserts a new exchange rate
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> Insert(ExchangeRate obj);

        /// <summary>
        /// Updates exchange rate details
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> Set(ExchangeRate obj);

        /// <summary>
        /// Updates the active status of an exchange rate
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> SetStatus(ExchangeRate obj);

        /// <summary>
        /// Retrieves exchange rates by id
        /// </summary>
        /// <param name="rateId"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(int rateId);

        /// <summary>
        /// Retrieves exchange rates by trading date
        /// </summary>
        /// <param name="tradingDate"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(DateTime tradingDate);

        /// <summary>
        /// Retrieves exchange rates by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> GetAll(bool active);

        /// <summary>
        /// Retrieves exchange rate of the day
        /// </summary>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get();

    }
}
