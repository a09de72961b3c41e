/*
 * Serves an audit-trail page for signed-in users, enforced by the class-level Authorize attribute.
 * It takes a table name and a primary-key value string from the query string and asks the audit
 * business layer for the matching log entries. It logs the request and the number of rows
 * returned, then renders the rows in the default view.
 */
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Models;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ALVINEX.Controllers;

[Authorize]
public class AuditController : Controller
{
    private readonly IAuditLogBL _audit;
    private readonly ILoginSessionBL _user;
    private readonly IHttpContextAccessor _httpContext;
    private readonly ILogger<AuditController> _logger;
    public AuditController(IAuditLogBL audit, ILoginSessionBL user, IHttpContextAccessor httpContext,
        ILogger<AuditController> logger)
    {
        _audit = audit;
        _logger = logger;
        _user = user;
        _httpContext = httpContext;
    }
    [HttpGet]
    public async Task<IActionResult> AuditList([FromQuery] string tableName, [FromQuery] string primaryKeyValues)
    {
        _logger.LogInformation("Retreiving audit for table {} and primary {}", tableName,primaryKeyValues);
        var result = await _audit.GetAuditLogByTableNameAndPrimaryKeyValues(tableName,primaryKeyValues);
        // The null-conditional result?.Count() logs a null count instead of throwing if the
        // business layer returns null.
        _logger.LogInformation("Retreived audit trail with {} records", result?.Count());
        return View(result);
    }
    private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
   
}
