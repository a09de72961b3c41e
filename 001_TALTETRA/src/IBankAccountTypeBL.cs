namespace TALTETRA
{
    /// <summary>
    /// Interface for managing bank account types in the business layer
    /// </summary>
    public interface IBankAccountTypeBL
    {
        /// <summary>
        /// Retrieves bank account types by status
        /// </summary>
        /// <param name="active">true = return only active account types and vice versa</param>
        /// <returns>Task<List<BankAccountType>></returns>
        Task<List<BankAccountType>> GetByStatus(bool active);
    }
}
