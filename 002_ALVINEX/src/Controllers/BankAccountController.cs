/*
 * Manages an organisation's bank accounts: listing, adding, editing and deactivating them. GET
 * actions load data, and form actions fill the bank and account-type dropdowns through
 * SetViewBags. POST actions pass the bound BankAccount through SetAudit, which stamps the current
 * user's email, before handing it to the business layer. Successful posts redirect to the account
 * list for input.OrganisationId, so that id must come back in the posted form. Rejected saves
 * redisplay the form with a model-state message, and exceptions are logged under the controller's
 * name.
 */
using System;
using System.Threading.Tasks;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Models;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace ALVINEX.Controllers;

[Authorize]
public class BankAccountController : Controller
{
    private readonly IBankAccountBL _account;
    private readonly IBankBL _bank;
    private readonly IBankAccountTypeBL _accountType;
    private readonly ILoginSessionBL _user;
    private readonly IOrganisationBL _orgunit;
    private readonly IHttpContextAccessor _httpContext;
    private readonly ILogger<BankAccountController> _logger;
    public BankAccountController(IBankAccountBL account, IBankBL bank, IBankAccountTypeBL accountType,
        ILoginSessionBL user, IOrganisationBL orgunit,IHttpContextAccessor httpContext,
        ILogger<BankAccountController> logger)
    {
        _account = account;
        _user = user;
        _bank = bank;
        _logger = logger;
        _orgunit = orgunit;
        _accountType = accountType;
        _httpContext = httpContext;
    }
    [HttpGet]
    public async Task<IActionResult> AccountList(string id)
    {
        // int.Parse throws on a null or non-numeric id, and nothing in this action catches it; an
        // id of "12" loads organisation 12 together with its accounts.
        var organisationId = int.Parse(id);
        var result = await _account.GetAccounts(organisationId,true);
        var organisation = await _orgunit.GetById(organisationId);
        var model = new BankAccountModel(){
            AccountList = result,Company = organisation
        };
        return View(model);
    }

    /// <summary>
    /// Fills ViewBag.BankList and ViewBag.AccountTypeList from the entries GetByStatus(true)
    /// returns, using each id as the option value and each name as the text. The optional ids
    /// choose the preselected option, and null leaves none selected. This must run before any view
    /// that renders these dropdowns.
    /// </summary>
    private async Task SetViewBags(int? bankId = null,int? accountTypeId = null)
    {
        var bankList = await _bank.GetByStatus(true);
        var accountTypes = await _accountType.GetByStatus(true);
        ViewBag.BankList = new SelectList(bankList, "BankId", "BankName",bankId);
        ViewBag.AccountTypeList = new SelectList(accountTypes, "AccountTypeId", "AccountTypeName",accountTypeId);
    }
    [HttpGet]
    public async Task<IActionResult> Add(string id)
    {
        var organisationId = int.Parse(id);
        await SetViewBags();
        // The new account starts with only OrganisationId set, so the form can post it back for
        // the redirect after saving.
        return View("add",new BankAccount(){OrganisationId = organisationId});
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Add(BankAccount input)
    {
        try
        {
            var success = await _account.Save(SetAudit(input));
            // On success the empty message is added but never shown, because the action redirects;
            // on a false result the AddAlreadyExist message appears on the redisplayed form.
            ModelState.AddModelError("", success ? string.Empty : SystemMessages.Message.AddAlreadyExist);
            if (success)
            {
                return RedirectToAction("accountlist", "bankaccount", new
                {
                    id = input.OrganisationId
                });
            }
            else
            {
                return await ErrorView("add", input);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(BankAccountController));
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return View(input);
        }
    }
    /// <summary>
    /// Redisplays the named form after a rejected save, refilling the dropdowns with the posted
    /// BankId and AccountTypeId so the user's choices stay selected.
    /// </summary>
    public async Task<IActionResult> ErrorView(string viewName, BankAccount input)
    {
         await SetViewBags(input.BankId, input.AccountTypeId);
         return View(viewName, input);
    }
  
    [HttpGet]
    public async Task<IActionResult> Edit(string id,string orgId)
    {
        try 
        {
            // A parse failure or a failing lookup falls into the catch below, which redirects to
            // the list for orgId instead of showing an error page; orgId is used only for these
            // redirects.
            var bankAccountId = int.Parse(id);
            var result = await _account.GetById(bankAccountId);
            await SetViewBags(result.BankId, result.AccountTypeId);
            // An account whose BankAccountId is 0 or less is treated as not found and sends the
            // user back to the organisation's list.
            if(result.BankAccountId > 0)
            {
                return View(result); 
            }
            else
            {
                return RedirectToAction("accountlist", "bankaccount", new {
                    id = orgId
                }); 
            }
        }
        catch(Exception ex)
        {
            _logger.LogError(ex, nameof(BankAccountController));
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return RedirectToAction("accountlist", "bankaccount", new {
                id = orgId
            }); 
        }
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Edit(BankAccount input)
    {
        try
        {
            var success = await _account.Update(SetAudit(input));
            // When Update returns false, the UpdateAlreadyExist message is added and ErrorView
            // redisplays the edit form.
            ModelState.AddModelError("", success ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
            if (success)
            {
                return RedirectToAction("accountlist", "bankaccount", new
                {
                    id = input.OrganisationId
                });
            }
            else
            {
                return await ErrorView("edit", input);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(BankAccountController));
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return View("add", input);
        }
    }
    [HttpGet]
    public async Task<IActionResult> Delete(string id,string orgId)
    {
        try {
            var bankAccountId = int.Parse(id);
            var result = await _account.GetById(bankAccountId);
            await SetViewBags(result.BankId, result.AccountTypeId);
            // As in Edit, the confirmation view is shown only for a found account with an id above
            // 0.
            if(result.BankAccountId > 0)
            {
                return View(result); 
            }
            else
            {
                return RedirectToAction("accountlist", "bankaccount", new {
                    id = orgId
                }); 
            }
        }
        catch(Exception ex)
        {
            _logger.LogError(ex, nameof(BankAccountController));
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return RedirectToAction("accountlist", "bankaccount", new {
                id = orgId
            }); 
        }
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(BankAccount input)
    {
        try
        {
            // Deletion is a status change: Active is set to false before SetAudit and
            // UpdateStatus, so the record is marked inactive rather than removed.
            input.Active = false;
            var audit = SetAudit(input);
            var success = await _account.UpdateStatus(audit);
            if (!success)
            {
                return View(input);
            }
            else
            {
                return RedirectToAction("accountlist", "bankaccount",new {
                    id = input.OrganisationId
                });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(BankAccountController));
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return View(input);
        }
    }
    /// <summary>
    /// Writes the current user's email into both CreatedBy and UpdatedBy and returns the same
    /// instance, so callers can pass the result straight to the business layer.
    /// </summary>
    private BankAccount SetAudit(BankAccount input)
    {
        input.CreatedBy = LoggedInUser.EmailAddress;
        input.UpdatedBy = LoggedInUser.EmailAddress;
        
        return input;
    }
    /// <summary>
    /// Resolved again on every access from the current HttpContext, so SetAudit looks the session
    /// up twice.
    /// </summary>
    private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
    
}
