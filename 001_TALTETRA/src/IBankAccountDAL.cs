using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA;

/// <summary>
/// Data access layer for bank accounts
/// </summary>
public interface IBankAccountDAL
{
    /// <summary>
    /// inserts a new bank account
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> Insert(BankAccount obj);

    /// <summary>
    /// Updates bank account details
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> Set(BankAccount obj);

    /// <summary>
    /// Updates the active status of a bank account
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> SetStatus(BankAccount obj);

    /// <summary>
    /// Retrieves bank accounts by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> GetAll(bool active);

    /// <summary>
    /// Retrieves accounts by organisation id and status
    /// </summary>
    /// <param name="organisationId"></param>
    /// <param name="active"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> GetAll(int organisationId, bool active);

    /// <summary>
    /// Retrieves bank account details by bank account id
    /// </summary>
    /// <param name="bankAccountId"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> Get(int bankAccountId);
}
