/*
 * Serves invoice screens and payment flows. It lists invoices as DataTables JSON, creates invoices
 * for a set of institutions and emails their practitioners, and starts online payments by building
 * a Paynow payment from the stored invoice items. Payment results posted back to PaymentStatus or
 * UpdateStatus are accepted only when a SHA-512 hash over the form fields matches one of the two
 * integration keys; the invoice and its payment row are then marked paid. Finance users can record
 * a manual payment through UpdateInvoiceStatus. Access decisions go through IsAdministrator and
 * IsOwnInvoice, which read the signed-in user from the current HTTP context each time.
 */
namespace ALVINEX.Controllers;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using TALTETRA;
using TALTETRA.Config;
using TALTETRA.Dto;
using TALTETRA.Models;
using TALTETRA.Notify.Interfaces;
using TALTETRA.Security;
using MailCommunication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Webdev.Core;
using Webdev.Payments;

/// <summary>
/// Every action needs an authenticated user except PaymentStatus and Processed, which carry
/// AllowAnonymous and can be reached without a login session.
/// </summary>
[Authorize]
public class InvoiceController : Controller
{
    private readonly IFeeBL _fee;

    private readonly IAppConfig _config;

    private readonly IInvoiceBL _invoice;

    private readonly ILoginSessionBL _user;

    private readonly IInstitutionBL _institution;

    private readonly IInvoiceItemBL _invoiceItem;

    private readonly IInvoiceAddressBL _address;

    private readonly IOrganisationBL _organisation;

    private readonly IBankAccountBL _bankAccount;

    private readonly IExchangeRateBL _rate;
    private readonly IPaymentBL _payment;

    private readonly IMailService _mail;

    private readonly IPractitionerBL _practitioner;

    private readonly IPaymentTypeBL _pType;

    private readonly IHttpContextAccessor _httpContext;

    private readonly IStaffNotifyBL _staffNotify;

    private readonly ILogger<InstitutionController> _logger;

    public InvoiceController(ILoginSessionBL user, IAppConfig config, IFeeBL fee,
                             IHttpContextAccessor httpContext, IInvoiceBL invoice,
                             IInstitutionBL institution, IInvoiceItemBL invoiceItem,
                             IInvoiceAddressBL address, IOrganisationBL organisation,
                             IBankAccountBL bankAccount, IExchangeRateBL rate,
                             IPaymentBL payment, IPractitionerBL practitioner,
                             IMailService mail, IPaymentTypeBL pType,
                             ILogger<InstitutionController> logger, IStaffNotifyBL staffNotify)
    {
      _fee = fee;
      _user = user;
      _rate = rate;
      _mail = mail;
      _pType = pType;
      _config = config;
      _logger = logger;
      _invoice = invoice;
      _address = address;
      _payment = payment;
      _organisation = organisation;
      _bankAccount = bankAccount;
      _invoiceItem = invoiceItem;
      _institution = institution;
      _organisation = organisation;
      _practitioner = practitioner;
      _httpContext = httpContext;
      _staffNotify = staffNotify;
    }

    /// <summary>
    /// Administrator, Finance and DeputySecretaryGeneral all count as administrators here, so
    /// Finance users take the all-invoices branch in GetInvoiceList. Each evaluation reads
    /// LoggedInUser again, up to three times.
    /// </summary>
    private bool IsAdministrator => LoggedInUser.RoleId == _config.Security.Role.Administrator || LoggedInUser.RoleId == _config.Security.Role.Finance || LoggedInUser.RoleId == _config.Security.Role.DeputySecretaryGeneral;

    /// <summary>
    /// Administrators short-circuit without a database call. Other users load every invoice for
    /// their PersonId and are allowed only if the id is among them. Callers redirect to the list on
    /// false rather than returning an error.
    /// </summary>
    private async Task<bool> IsOwnInvoice(long invoiceId) => IsAdministrator || (await _invoice.GetInvoices(LoggedInUser.PersonId)).Any(i => i.InvoiceId == invoiceId);

    [HttpGet]
    public async Task<IActionResult> InvoiceList()
    {
      // The view uses this flag to decide how to present the list.
      ViewBag.IsAdmin = IsAdministrator;

      return View();
    }

    /// <summary>
    /// Server-side DataTables endpoint. Paging, search and sort values pass straight to the
    /// business layer, which returns one page plus the total and filtered counts. Both branches
    /// shape each row identically: HTML links, formatted dates and an amount string.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetInvoiceList(ALVINEX.Models.DataTablesRequest request)
    {
      var userId = LoggedInUser.PersonId;

      var data = new List<object>();

      int totalRecords = 0;
      int filteredRecords = 0;

      if (IsAdministrator)
      {
        var result = await _invoice.GetAllInvoices(request.PageNumber, request.PageSize, request.SearchTerm, request.SortColumn, request.SortOrder);
        data = result.invoices.Select(invoice =>
        {
          // The Update link appears only while the invoice is not Paid and the viewer's role is
          // Finance; otherwise the cell is an empty string.
          var paidBtn = invoice.StatusId != _config.InvoiceState.Paid && LoggedInUser.RoleId == _config.Security.Role.Finance ? "<a href='" + Url.Action("updateinvoicestatus", "invoice", new { id = invoice.InvoiceId }) + "' class='btn btn-info btn-xs edit'><i class='fa fa-edit'></i> Update</a> " : "";
          var InvoiceNumber = $"<a href='{Url.Action("invoicedetail", "invoice", new { id = invoice.InvoiceId })}'>{invoice.InvoiceNumber}</a>";
          var categoryName = invoice.Category.CategoryName;
          var instName = invoice.Institution.InstitutionName;
          var regNo = invoice.Institution.RegistrationNumber;
          var council = invoice.Institution.Council.CouncilName;
          // A missing registration date gives a null cell. Otherwise the format is a two-digit
          // day, an abbreviated month and a four-digit year.
          var regDate = invoice.Institution.RegistrationDate?.ToString("dd MMM yyyy");
          var issuedDate = invoice.DateIssuedUtc.ToString("dd MMM yyyy");
          var statusName = invoice.Status.StatusName;
          var methodName = invoice.Payment.PType.PaymentTypeName;
          var transRef = invoice.Payment.TransactionReferenceNo;
          // For example, code USD with a total of 1234.5 renders as "USD 1,234.50"; N2 uses the
          // current culture's separators.
          var amount = $"{invoice.Currency.CurrencyCode} {invoice.TotalIncludingVAT:N2}";

          return new { paidBtn, InvoiceNumber, categoryName, instName, regNo, council, regDate, issuedDate, statusName, methodName, transRef, amount };
        }).ToList<object>();
        totalRecords = result.totalRecords;
        filteredRecords = result.filteredRecords;
      }
      else
      {
        // Non-administrators page only over invoices tied to their own PersonId.
        var result = await _invoice.GetAllPractitionerInvoices(request.PageNumber, request.PageSize, request.SearchTerm, request.SortColumn, request.SortOrder, userId);
        data = result.invoices.Select(invoice =>
        {
          var paidBtn = invoice.StatusId != _config.InvoiceState.Paid && LoggedInUser.RoleId == _config.Security.Role.Finance ? "<a href='" + Url.Action("updateinvoicestatus", "invoice", new { id = invoice.InvoiceId }) + "' class='btn btn-info btn-xs edit'><i class='fa fa-edit'></i> Update</a> " : "";
          var InvoiceNumber = $"<a href='{Url.Action("invoicedetail", "invoice", new { id = invoice.InvoiceId })}'>{invoice.InvoiceNumber}</a>";
          var categoryName = invoice.Category.CategoryName;
          var instName = invoice.Institution.InstitutionName;
          var regNo = invoice.Institution.RegistrationNumber;
          var council = invoice.Institution.Council.CouncilName;
          var regDate = invoice.Institution.RegistrationDate?.ToString("dd MMM yyyy");
          var issuedDate = invoice.DateIssuedUtc.ToString("dd MMM yyyy");
          var statusName = invoice.Status.StatusName;
          var methodName = invoice.Payment.PType.PaymentTypeName;
          var transRef = invoice.Payment.TransactionReferenceNo;
          var amount = $"{invoice.Currency.CurrencyCode} {invoice.TotalIncludingVAT:N2}";

          return new { paidBtn, InvoiceNumber, categoryName, instName, regNo, council, regDate, issuedDate, statusName, methodName, transRef, amount };
        }).ToList<object>();
        totalRecords = result.totalRecords;
        filteredRecords = result.filteredRecords;
      }

      // draw is echoed back unchanged so the DataTables client can match this response to the
      // request that produced it.
      var response = new
      {
        draw = request.Draw,
        recordsTotal = totalRecords,
        recordsFiltered = filteredRecords,
        data = data
      };

      return Json(response);
    }

    /// <summary>
    /// Fills the fee and institution dropdowns from active records only; feeId and instList mark
    /// the preselected values. Both Create actions call it before rendering, including when a
    /// failed POST redisplays the form.
    /// </summary>
    private async Task SetViewBags(int? feeId = null, List<int> instList = null)
    {
      var feeList = await _fee.GetByStatus(true);
      var institutionList = await _institution.GetByStatus(true);
      ViewBag.FeeList = new SelectList(feeList, "FeeId", "DisplayText", feeId);
      ViewBag.InstitutionList = new SelectList(institutionList, "InstitutionId", "DisplayNames", instList);
    }

    /// <summary>
    /// The two currency choices use the strings "false" and "true" as values, so the selected
    /// option binds back to the boolean PaymentInForex on post.
    /// </summary>
    private async Task SetPaymentTypeViewBag(bool paymentInForex)
    {
      var paymentTypeList = await _pType.GetByStatus(true);
      var paymentFormList = new List<SelectListItem>()
      {
        new SelectListItem { Selected = !paymentInForex, Text = "Payment in ZWL", Value = "false" },
        new SelectListItem { Selected = paymentInForex, Text = "Payment in USD", Value = "true" },
      };
      ViewBag.PaymentTypeList = new SelectList(paymentTypeList, "PaymentTypeId", "PaymentTypeName");
      ViewBag.FormOfPaymentList = new SelectList(paymentFormList, "Value", "Text");
    }

    [HttpGet]
    public async Task<IActionResult> Create()
    {
      await SetViewBags();
      // New invoices default to the organisation configured for this application.
      return View(new InvoiceDto { OrganisationId = _config.OrganisationId });
    }

    [HttpGet]
    public async Task<IActionResult> InvoiceDetail(string id)
    {
      // long.Parse throws on a non-numeric id, and there is no catch in this action.
      var invoiceId = long.Parse(id);
      // Ownership is checked before any invoice data is loaded.
      if (!await IsOwnInvoice(invoiceId))
      {
        return RedirectToAction("invoicelist", "invoice");
      }
      var invoice = await _invoice.GetInvoice(invoiceId);
      var invoiceItems = await _invoiceItem.GetAll(invoiceId);
      var address = await _address.GetByInvoiceId(invoiceId);
      var owner = await _organisation.GetById(_config.OrganisationId);
      // Only active bank accounts of the configured organisation are shown on the invoice.
      var bankAccount = await _bankAccount.GetAccounts(_config.OrganisationId, true);
      // The key is spelled BreabCrumb here and in the Pay action; views must read the same key.
      ViewBag.BreabCrumb = "Invoice Detail";
      var viewModel = new InvoiceModel { Address = address, Invoice = invoice, InvoiceItem = invoiceItems, Owner = owner, BankAccount = bankAccount };
      return View(viewModel);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Create(InvoiceDto input)
    {
      try
      {
        // The selected institution ids are joined with commas, e.g. 3, 7 and 12 become "3,7,12".
        // The same string goes into DataXml and to SendEmail. A null list throws here and ends in
        // the catch below.
        var dataList = string.Join(',', input.InstitutionList);
        input.DataXml = dataList;
        input.CreatedBy = LoggedInUser.EmailAddress;
        var saved = await _invoice.Save(input);
        // When Save returns false, no model error is added and the form is simply shown again.
        if (saved)
        {
          // SendEmail catches its own errors, so a mail failure neither undoes the saved invoice
          // nor blocks the redirect.
          await SendEmail(dataList);
          return RedirectToAction("invoicelist", "invoice");
        }
      }
      catch (Exception ex)
      {
        _logger.LogError(AppLogging.ErrorTemplate, ex, "FeeController");
        this.ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
      }

      await SetViewBags();
      return View(input);
    }

    [HttpPost]
    public async Task<JsonResult> GetInstitutions(string id)
    {
      // Used by the create form to load active institutions for a chosen fee; a non-numeric id
      // throws in int.Parse.
      var feeId = int.Parse(id);
      var result = await _institution.GetByFeeId(feeId, true);
      return Json(result);
    }

    [HttpGet]
    public async Task<IActionResult> Pay(string id, string forex)
    {
      var invoiceId = long.Parse(id);
      // A missing or empty forex means local currency. Otherwise bool.Parse accepts "true" or
      // "false" in any case and throws on other text.
      var paymentInForex = !string.IsNullOrEmpty(forex) && bool.Parse(forex);
      if (!await IsOwnInvoice(invoiceId))
      {
        return RedirectToAction("invoicelist", "invoice");
      }
      var invoice = await _invoice.GetInvoice(invoiceId);
      var rate = await _rate.GetCurrentRate();
      var usdZwlRate = rate.CrossRate;
      // The invoice total is multiplied by the current cross rate, e.g. rate 25 and total 100 give
      // 2500. ExchangeRate and the converted total are set on the loaded object for display only;
      // nothing is saved here.
      var usdAmount = usdZwlRate * invoice.TotalIncludingVAT;
      invoice.ExchangeRate = usdZwlRate;
      invoice.TotalIncVATWithExchangRate = usdAmount;
      invoice.PaymentInForex = paymentInForex;
      ViewBag.BreabCrumb = "Invoice Payment";
      ViewBag.USD = paymentInForex;
      return View(invoice);
    }

    [HttpPost]
    public async Task<IActionResult> Pay(Invoice input)
    {
      try
      {
        var baseUrl = BaseUrl;
        var invoiceId = input.InvoiceId;
        // The posted InvoiceId is checked again, because the form can be posted for any id.
        if (!await IsOwnInvoice(invoiceId))
        {
          return RedirectToAction("invoicelist", "invoice");
        }

        // BaseUrl has no trailing slash, so a separator is added between it, the configured path
        // and the invoice id.
        string resultUrl = $"{baseUrl}/{_config.PayNowIntegration.ResultUrl}/{invoiceId}";
        string returnUrl = $"{baseUrl}/{_config.PayNowIntegration.ReturnUrl}/{invoiceId}";
        // PaymentInForex picks which integration id and key pair signs the request.
        // IsValidPaynowHash later tries both keys because the callback does not say which pair was
        // used.
        string integrationId = input.PaymentInForex ? _config.PayNowIntegration.Forex.IntegrationId : _config.PayNowIntegration.Local.IntegrationId;
        string integrationKey = input.PaymentInForex ? _config.PayNowIntegration.Forex.IntegrationKey : _config.PayNowIntegration.Local.IntegrationKey;


        // The rate is read fresh here, so it can differ from the rate shown on the GET page.
        var exchangeRate = (await _rate.GetCurrentRate()).CrossRate;
        var paynow = new Paynow(integrationId, integrationKey)
        {
          ResultUrl = resultUrl,
          ReturnUrl = returnUrl
        };
        var payment = paynow.CreatePayment(input.InvoiceNumber);

        // Amounts come from the stored items, not from the posted form.
        var items = await _invoiceItem.GetAll(invoiceId);
        foreach (var item in items)
        {
          // Forex amounts pass unchanged; local amounts are multiplied by the cross rate. Each is
          // rounded to two places with midpoints away from zero, e.g. 10.125 becomes 10.13.
          var itemAmount = input.PaymentInForex ? item.TotalIncludingVAT : item.TotalIncludingVAT * exchangeRate;
          var itemAmountRouded = Math.Round(itemAmount, 2, MidpointRounding.AwayFromZero);
          payment.Add(item.ItemDescription, itemAmountRouded);
        }

        // The reference is the invoice number. PaymentStatus and UpdateStatus reject callbacks
        // whose reference differs from the stored InvoiceNumber, so the two must stay equal.
        payment.Reference = input.InvoiceNumber;

        var response = paynow.Send(payment);

        if (response.Success())
        {
          var link = response.RedirectLink();
          var pollUrl = response.PollUrl();

          // The payment row records only the poll URL. Amount, references and paid date stay null
          // until a callback fills them.
          var paymentModel = new TALTETRA.Payment
          {
            InvoiceId = input.InvoiceId,
            PaymentTypeId = _config.PaymentType.PayNow,
            AmountPaid = null,
            ExchangeRateValue = null,
            AdditionalNotes = "Online Payment",
            TransactionReferenceNo = null,
            TransactionCheckUrl = pollUrl,
            DatePaidUtc = null,
            CreatedBy = LoggedInUser.EmailAddress,
          };

          var paymentSaved = await _payment.Save(paymentModel);
          // The browser is sent to the gateway only once the payment row exists. If saving it
          // fails, the action falls through to the error below.
          if (paymentSaved)
          {
            return Redirect(link);
          }
        }

        this.ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
      }
      catch (Exception ex)
      {
        _logger.LogError(AppLogging.ErrorTemplate, ex, "FeeController");
        // Unlike the other error paths, this one appends the exception message to the message
        // shown to the user.
        this.ModelState.AddModelError("", SystemMessages.Message.ErrorMessage + "Error Details: " + ex.Message);
      }

      return View(input);
    }

    /// <summary>
    /// Callback that needs no login. Order matters: the hash is verified first, then the posted
    /// reference must equal the stored invoice number, and only then is anything written. Any parse
    /// failure or missing record ends in the catch and a 500 status.
    /// </summary>
    [AllowAnonymous]
    [HttpPost]
    public async Task<IActionResult> PaymentStatus(string id)
    {
      try
      {
        var invoiceId = long.Parse(id);
        // The id is parsed before the hash check, so a non-numeric id returns 500 rather than 400.
        if (!IsValidPaynowHash(_httpContext.HttpContext.Request.Form))
        {
          return BadRequest();
        }

        string reference = _httpContext.HttpContext.Request.Form["reference"];
        string amount = _httpContext.HttpContext.Request.Form["amount"];
        string paynowreference = _httpContext.HttpContext.Request.Form["paynowreference"];
        string hash = _httpContext.HttpContext.Request.Form["hash"];
        string status = _httpContext.HttpContext.Request.Form["status"];
        string customerfees = _httpContext.HttpContext.Request.Form["customerfees"];
        string merchantfees = _httpContext.HttpContext.Request.Form["merchantfees"];
        if ((await _invoice.GetInvoice(invoiceId)).InvoiceNumber != reference)
        {
          return BadRequest();
        }

        var paynowResponse = new TALTETRA.PayNow.PayNowResponse
        {
          reference = reference,
          amount = amount,
          paynowreference = paynowreference,
          hash = hash,
          status = status,
          customerfees = customerfees,
          merchantfees = merchantfees,
        };

        // Only "Paid" and "WasPaid", compared case-insensitively, change data. Every other status
        // gets a 200 reply and leaves the invoice and payment untouched.
        if (string.Compare(paynowResponse.status, "Paid", true) == 0 || string.Compare(paynowResponse.status, "WasPaid", true) == 0)
        {
          var refId = paynowResponse.reference;
          var payNowRefId = paynowResponse.paynowreference;
          var statusId = _config.PaymentState.Paid;
          // If no payment row exists for the invoice, reading ExchangeRateValue below throws and
          // the catch returns 500.
          var payment = await _payment.GetByInvoiceId(invoiceId);
          // Empty fee fields become null, and an empty amount becomes zero. Non-empty values go
          // through decimal.Parse with the current culture and throw if malformed.
          decimal? customerFee = !string.IsNullOrEmpty(paynowResponse.customerfees) ? decimal.Parse(paynowResponse.customerfees) : null;
          decimal? merchantFee = !string.IsNullOrEmpty(paynowResponse.merchantfees) ? decimal.Parse(paynowResponse.merchantfees) : null;
          decimal amountPaid = string.IsNullOrEmpty(paynowResponse.amount) ? decimal.Zero : decimal.Parse(paynowResponse.amount);
          // The invoice takes its exchange rate from the stored payment row; for rows created by
          // the online Pay action that value is null.
          var success = await _invoice.UpdatePayment(new Invoice { InvoiceId = invoiceId, ExchangeRate = payment.ExchangeRateValue, StatusId = statusId, UpdatedBy = "system" });
          await _payment.Update(new TALTETRA.Payment { InvoiceId = invoiceId, TransactionReferenceNo = refId, PayNowReference = payNowRefId, AmountPaid = amountPaid, CustomerFee = customerFee, MerchantFee = merchantFee, UpdatedBy = "system" });
          return Ok("Invoice status updated to paid");
        }
        else
        {
          return Ok("Invoice status updated to payment failed");
        }
      }
      catch (Exception ex)
      {
        _logger.LogError(AppLogging.ErrorTemplate, ex, "FeeController");
        return StatusCode(500);
      }
    }

    /// <summary>
    /// Same processing as PaymentStatus, but without AllowAnonymous, so the class-level Authorize
    /// applies. A change to either callback needs the same change in the other.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> UpdateStatus(string id)
    {
      try
      {
        var invoiceId = long.Parse(id);
        if (!IsValidPaynowHash(_httpContext.HttpContext.Request.Form))
        {
          return BadRequest();
        }

        string reference = _httpContext.HttpContext.Request.Form["reference"];
        string amount = _httpContext.HttpContext.Request.Form["amount"];
        string paynowreference = _httpContext.HttpContext.Request.Form["paynowreference"];
        string hash = _httpContext.HttpContext.Request.Form["hash"];
        string status = _httpContext.HttpContext.Request.Form["status"];
        string customerfees = _httpContext.HttpContext.Request.Form["customerfees"];
        string merchantfees = _httpContext.HttpContext.Request.Form["merchantfees"];
        if ((await _invoice.GetInvoice(invoiceId)).InvoiceNumber != reference)
        {
          return BadRequest();
        }

        var paynowResponse = new TALTETRA.PayNow.PayNowResponse
        {
          reference = reference,
          amount = amount,
          paynowreference = paynowreference,
          hash = hash,
          status = status,
          customerfees = customerfees,
          merchantfees = merchantfees,
        };

        if (string.Compare(paynowResponse.status, "Paid", true) == 0 || string.Compare(paynowResponse.status, "WasPaid", true) == 0)
        {
          var refId = paynowResponse.reference;
          var payNowRefId = paynowResponse.paynowreference;
          var statusId = _config.PaymentState.Paid;
          var payment = await _payment.GetByInvoiceId(invoiceId);
          decimal? customerFee = !string.IsNullOrEmpty(paynowResponse.customerfees) ? decimal.Parse(paynowResponse.customerfees) : null;
          decimal? merchantFee = !string.IsNullOrEmpty(paynowResponse.merchantfees) ? decimal.Parse(paynowResponse.merchantfees) : null;
          decimal amountPaid = string.IsNullOrEmpty(paynowResponse.amount) ? decimal.Zero : decimal.Parse(paynowResponse.amount);
          var success = await _invoice.UpdatePayment(new Invoice { InvoiceId = invoiceId, ExchangeRate = payment.ExchangeRateValue, StatusId = statusId, UpdatedBy = "system" });
          await _payment.Update(new TALTETRA.Payment { InvoiceId = invoiceId, TransactionReferenceNo = refId, PayNowReference = payNowRefId, AmountPaid = amountPaid, CustomerFee = customerFee, MerchantFee = merchantFee, UpdatedBy = "system" });
          return Ok("Invoice status updated to paid");
        }
        else
        {
          return Ok("Invoice status updated to payment failed");
        }
      }
      catch (Exception ex)
      {
        _logger.LogError(AppLogging.ErrorTemplate, ex, "FeeController");
        return StatusCode(500);
      }
    }

    /// <summary>
    /// Return page after payment. It reports success only when the stored StatusId equals the
    /// configured paid state, and it performs no ownership check. Any failure still renders the
    /// same view with a generic message.
    /// </summary>
    [AllowAnonymous]
    [HttpGet]
    public async Task<IActionResult> Processed(string id)
    {
      try
      {
        var invoiceId = long.Parse(id);
        var invoice = await _invoice.GetInvoice(invoiceId);
        var paid = invoice.StatusId == _config.PaymentState.Paid;
        // Falls back to the raw id for the caption when the invoice has no number.
        SetCaptionViewBags(invoice.InvoiceNumber ?? id);
        return View("succesful", new FeedBack { Caption = "Invoice " + invoice.InvoiceNumber, Message = paid ? "Your payment was sucessful" : "Your payment was not sucessful" });
      }
      catch (Exception ex)
      {
        _logger.LogError(AppLogging.ErrorTemplate, ex, "FeeController");
        return View("succesful", new FeedBack { Message = SystemMessages.Message.ErrorMessage });
      }
    }

    [HttpGet]
    public async Task<IActionResult> UpdateInvoiceStatus(string id)
    {
      // Only the Finance role may record manual payments; everyone else is redirected to the list.
      if (LoggedInUser.RoleId != _config.Security.Role.Finance)
      {
        return RedirectToAction("invoicelist", "invoice");
      }
      var invoiceId = long.Parse(id);
      var result = await _invoice.GetInvoice(invoiceId);
      // Prefills the amount paid with the invoice total. This dereferences Payment, and the action
      // has no catch around it.
      result.Payment.AmountPaid = result.TotalIncludingVAT;
      await SetPaymentTypeViewBag(result.PaymentInForex);
      return View(result);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> UpdateInvoiceStatus(Invoice input)
    {
      // The role check is repeated on POST because the form can be posted directly.
      if (LoggedInUser.RoleId != _config.Security.Role.Finance)
      {
        return RedirectToAction("invoicelist", "invoice");
      }
      try
      {
        // Local-currency invoices need a non-zero exchange rate; forex invoices skip this check.
        if (!input.PaymentInForex && (input.ExchangeRate == 0 || input.ExchangeRate == null))
        {
          await SetPaymentTypeViewBag(input.PaymentInForex);
          this.ModelState.AddModelError("", "Please provide Exchange Rate for this invoice.");
          return await UpdateStatusErrorView(input);
        }

        // On this form, TotalIncludingVAT carries the amount actually paid; it is saved as
        // AmountPaid below and must be above zero.
        if (input.TotalIncludingVAT <= decimal.Zero)
        {
          this.ModelState.AddModelError("", "Please provide correct Amount Paid for this invoice. Amount should be greater than ZERO.");
          return await UpdateStatusErrorView(input);
        }

        var updated = false;
        string updatedBy = LoggedInUser.EmailAddress;
        // The payment row is written before the invoice. If UpdatePayment then returns false, the
        // payment row remains and the form is shown again without a specific message.
        var paymentSaved = await _payment.Save(new TALTETRA.Payment { InvoiceId = input.InvoiceId, AdditionalNotes = input.Payment.AdditionalNotes, TransactionReferenceNo = input.Payment.TransactionReferenceNo, PayNowReference = null, PaymentTypeId = input.Payment.PaymentTypeId, AmountPaid = input.TotalIncludingVAT, DatePaidUtc = input.Payment.DatePaidUtc, CustomerFee = null, MerchantFee = null, CreatedBy = updatedBy });
        if (paymentSaved)
        {
          input.UpdatedBy = updatedBy;
          input.StatusId = _config.InvoiceState.Paid;
          input.ExchangeRate = input.ExchangeRate;
          updated = await _invoice.UpdatePayment(input);
          if (updated)
          {
            var instName = input.Institution.InstitutionName;
            // The institution name and an absolute link to the invoice detail page are passed to
            // the notification as template data.
            var data = new object[] { input.Institution.InstitutionName, $"{BaseUrl}/invoice/invoicedetail/{input.InvoiceId}" };
            var NotifyTypeId = _config.MailKey.StaffNotificationPaymentReceived;
            // All users in the Finance role are notified that a payment was received.
            await _staffNotify.SendStaffNotification(_config.Security.Role.Finance, NotifyTypeId, data);
            return View("Succesful", new FeedBack { Message = SystemMessages.Message.UpdateSuccessful, Action = input.InvoiceNumber + " / Update Status", Caption = "Invoice Payment Update", Root = "Invoice" });
          }
        }
      }
      catch (Exception ex)
      {
        _logger.LogError(AppLogging.ErrorTemplate, ex, "CouncilController");
        this.ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
      }

      return await UpdateStatusErrorView(input);
    }

    /// <summary>
    /// Repopulates the payment dropdowns and renders the update form by name, so posted values and
    /// ModelState errors are shown again.
    /// </summary>
    private async Task<IActionResult> UpdateStatusErrorView(Invoice input)
    {
      await SetPaymentTypeViewBag(input.PaymentInForex);
      return View("UpdateInvoiceStatus", input);
    }

    /// <summary>
    /// Concatenates the values of every form field except hash, in the order the collection
    /// enumerates them, appends an integration key and takes SHA-512 as uppercase hex. For example,
    /// fields reference, amount and status hold the values of those fields joined with no
    /// separator, followed by the key. The received hash is trimmed and uppercased before
    /// comparison.
    /// </summary>
    private bool IsValidPaynowHash(IFormCollection form)
    {
      string received = form["hash"];
      // A missing or empty hash fails at once.
      if (string.IsNullOrEmpty(received))
        return false;

      var values = new StringBuilder();
      foreach (var field in form)
      {
        if (!string.Equals(field.Key, "hash", StringComparison.OrdinalIgnoreCase))
          values.Append(field.Value.ToString());
      }

      var receivedBytes = Encoding.UTF8.GetBytes(received.Trim().ToUpperInvariant());
      // The local key is tried first, then the forex key; a match on either is accepted.
      var keys = new[] { _config.PayNowIntegration.Local.IntegrationKey, _config.PayNowIntegration.Forex.IntegrationKey };
      foreach (var key in keys)
      {
        // Unconfigured keys are skipped, so an empty key never yields a match.
        if (string.IsNullOrEmpty(key))
          continue;

        using var sha = SHA512.Create();
        var computed = Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(values.ToString() + key)));
        // FixedTimeEquals returns false when the lengths differ and otherwise compares without
        // stopping early.
        if (CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(computed), receivedBytes))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Breadcrumb and caption values for the Processed result page; the page header is left empty.
    /// </summary>
    private void SetCaptionViewBags(string invoiceNumber)
    {
      ViewBag.Root = "Proforma Invoices";
      ViewBag.Action = invoiceNumber;
      ViewBag.SecondLevel = "Payment";
      ViewBag.Caption = "Invoice Payment";
      ViewBag.PageHeader = "";
    }

    /// <summary>
    /// Looks up the practitioners of the comma-separated institution ids and sends them the
    /// NewInvoice template with no template data, one recipient per practitioner.
    /// </summary>
    private async Task<MailResponse> SendEmail(string instList)
    {
      try
      {
        var recipientList = new List<MailAddress>();

        var practitionerList = await _practitioner.GetPractitionerList(instList);
        foreach (var pract in practitionerList)
          recipientList.Add(new MailAddress { EmailAddress = pract.Email.EmailAddress, DisplayName = pract.FullName });

        var MailId = _config.MailKey.NewInvoice;
        var request = new MailRequest
        {
          MailId = MailId, ToEmail = recipientList, Data = null
        };
        return await _mail.SendEmail(request);
      }
      catch (Exception ex)
      {
        _logger.LogError(AppLogging.ErrorTemplate, ex, "AccountController");
        return new MailResponse { ErrorMessage = ex.StackTrace, Success = false, Message = SystemMessages.Message.EmailNotSent };
      }
    }

    /// <summary>
    /// Scheme, host and path base of the current request with no trailing slash; used to build the
    /// gateway callback URLs and the link sent in staff notifications.
    /// </summary>
    private string BaseUrl
    {
      get
      {
        return $"{_httpContext.HttpContext.Request.Scheme}://{_httpContext.HttpContext.Request.Host}{_httpContext.HttpContext.Request.PathBase}";
      }
    }

    /// <summary>
    /// Resolved from the session service on every access and never cached, so each use in a request
    /// repeats the lookup.
    /// </summary>
    private TALTETRA.Security.LoginSession LoggedInUser
    {
      get
      {
        return _user.GetUser(_httpContext.HttpContext);
      }
    }
  }
