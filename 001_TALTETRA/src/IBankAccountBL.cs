namespace TALTETRA
{
    /// <summary>
    /// Bank account business layer, with lookups by status, by organisation and by id.
    /// </summary>
    public interface IBankAccountBL
    {

        /// <summary>
        /// inserts a new bank account
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<bool></returns>
        Task<bool> Save(BankAccount obj);

        /// <summary>
        /// Updates bank account details
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<bool></returns>
        Task<bool> Update(BankAccount obj);

        /// <summary>
        /// Updates the active status of a bank account
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<bool></returns>
        Task<bool> UpdateStatus(BankAccount obj);

        /// <summary>
        /// Retrieves bank accounts by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<List<BankAccount>></returns>
        Task<List<BankAccount>> GetByStatus(bool active);

        /// <summary>
        /// Retrieves bank accounts by organisation id and status
        /// </summary>
        /// <param name="organisationId"></param>
        /// <param name="active"></param>
        /// <returns>Task<List<BankAccount>></returns>
        Task<List<BankAccount>> GetAccounts(int organisationId, bool active);

        /// <summary>
        /// Retrieves bank account details by bank account id
        /// </summary>
        /// <param name="bankAccountId"></param>
        /// <returns>Task<BankAccount></returns>
        Task<BankAccount> GetById(int bankAccountId);
    }
}
