namespace TALTETRA
{
    /// <summary>
    /// Exchange rate business layer, with lookups by id, by date and for the current rate.
    /// </summary>
    public interface IExchangeRateBL
    {

        /// <summary>
        /// inserts a new exchange rate
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<bool></returns>
        Task<bool> Save(ExchangeRate obj);

        /// <summary>
        /// Updates exchange rate details
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<bool></returns>
        Task<bool> Update(ExchangeRate obj);

        /// <summary>
        /// Updates the active status of an exchange rate
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<bool></returns>
        Task<bool> UpdateStatus(ExchangeRate obj);

        /// <summary>
        /// Retrieves exchange rates by id
        /// </summary>
        /// <param name="rateId"></param>
        /// <returns>Task<ExchangeRate></returns>
        Task<ExchangeRate> GetById(int rateId);

        /// <summary>
        /// Retrieves exchange rates by trading date
        /// </summary>
        /// <param name="tradingDate"></param>
        /// <returns>Task<ExchangeRate></returns>
        Task<ExchangeRate> GetByDate(DateTime tradingDate);

        /// <summary>
        /// Retrieves exchange rates by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<List<ExchangeRate>></returns>
        Task<List<ExchangeRate>> GetByStatus(bool active);

        /// <summary>
        /// Retrieves exchange rate of the day
        /// </summary>
        /// <returns>Task<ExchangeRate></returns>
        Task<ExchangeRate> GetCurrentRate();

    }
}
