namespace TALTETRA
{
    /// <summary>
    /// Currency lookup, read only.
    /// </summary>
    public interface ICurrencyBL
    {

        /// <summary>
        /// Retrieves currencies by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<List<Currency>></returns>
        Task<List<Currency>> GetByStatus(bool active);
    }
}
