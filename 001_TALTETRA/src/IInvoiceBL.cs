namespace TALTETRA;

using Dto;

/// <summary>
/// Business-layer contract for invoices: saving, payment, status, paged listing and creation.
/// </summary>
public interface IInvoiceBL
{
    Task<bool> Save(InvoiceDto obj);
    Task<bool> UpdatePayment(Invoice obj);
    /// <summary>
    /// The tuple gives the page of items, the total count and the count after searching, for grid
    /// paging.
    /// </summary>
    Task<(List<Invoice> invoices, int totalRecords, int filteredRecords)> GetAllInvoices(int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder);
    /// <summary>
    /// Same paging as GetAllInvoices, limited to one practitioner. The practitioner id comes last,
    /// after the sort arguments.
    /// </summary>
    Task<(List<Invoice> invoices, int totalRecords, int filteredRecords)> GetAllPractitionerInvoices(int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder, long practitionerId);
    Task<Invoice> GetInvoice(long invoiceId);
    /// <summary>
    /// Unpaged list for one practitioner, unlike GetAllPractitionerInvoices.
    /// </summary>
    Task<List<Invoice>> GetInvoices(long practitionerId);
    Task<bool> UpdateStatus(Invoice obj);

    /// <summary>
    /// Creates a new invoice
    /// </summary>
    /// <param name="organisationId">The organization ID</param>
    /// <param name="institutionId">The institution ID</param>
    /// <param name="categoryId">The invoice category ID</param>
    /// <param name="lineItemDescription">The line item description</param>
    /// <param name="createdBy">User creating the invoice</param>
    /// <returns>The new invoice ID</returns>
    Task<long> CreateInvoice(int organisationId, int institutionId, int categoryId, string lineItemDescription, string createdBy);
}
