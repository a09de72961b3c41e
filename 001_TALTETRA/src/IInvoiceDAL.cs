namespace TALTETRA;

using System.Data;

using Dto;

/// <summary>
/// Data-access contract for invoices. Readers are returned open for the caller to dispose.
/// </summary>
public interface IInvoiceDAL
{
    Task<int> Insert(InvoiceDto obj);
    Task<int> SetPaymentStatus(Invoice obj);
    /// <summary>
    /// Parameter order matches the BL, so the page number, size, search term and sort pass straight
    /// through.
    /// </summary>
    Task<IDataReader> GetAllOptimized(int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder);
    /// <summary>
    /// The practitioner id comes last. The order must match the BL call when passing it through.
    /// </summary>
    Task<IDataReader> GetAllPractitionerOptimized(int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder, long practitionerId);
    /// <summary>
    /// With no argument, this overload reads every invoice. Passing a long practitioner id selects
    /// the filtered overload instead.
    /// </summary>
    Task<IDataReader> GetAll();
    Task<IDataReader> Get(long invoiceId);
    Task<IDataReader> GetAll(long practitionerId);
    Task<int> SetStatus(Invoice obj);

    /// <summary>
    /// Creates a new invoice
    /// </summary>
    /// <param name="organisationId">The organization ID</param>
    /// <param name="institutionId">The institution ID</param>
    /// <param name="categoryId">The invoice category ID</param>
    /// <param name="lineItemDescription">The line item description</param>
    /// <param name="createdBy">User creating the invoice</param>
    /// <returns>The new invoice ID</returns>
    Task<long> Insert(int organisationId, int institutionId, int categoryId, string lineItemDescription, string createdBy);
}
