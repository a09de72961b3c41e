/*
 * Serves the MVC pages and JSON endpoints for managing institutions: grid listings, adding,
 * editing, soft deleting, and moving a record through registration workflow steps. Each action
 * gets the signed-in session through LoggedInUser and branches on its role id against the role ids
 * in configuration. List endpoints page through business-layer calls and turn each row into an
 * anonymous object whose action cell is pre-built HTML. Changes to an existing institution's
 * details are saved as pending change requests that hold serialised original and proposed data.
 * Condition updates by the deputy secretary-general or secretary-general are saved, approved and
 * applied in one request. Form pages fill their dropdowns through SetViewBags before rendering.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Config;
using TALTETRA.Dto;
using TALTETRA.Models;
using TALTETRA.Security;
using ALVINEX.Models;
namespace ALVINEX.Controllers;

/// <summary>
/// The class-level attribute requires an authenticated user for every action; the role checks
/// inside individual actions narrow access further.
/// </summary>
[Authorize]
public class InstitutionController : Controller
{
    private readonly IInstitutionBL _institution;
    /// <summary>
    /// Resolves the LoginSession for the current request; it is read through LoggedInUser and
    /// directly in Edit for comment filtering.
    /// </summary>
    private readonly ILoginSessionBL _user;
    private readonly IInstitutionTypeBL _institutionType;
    private readonly IInstitutionSubTypeBL _institutionSubType;
    private readonly IDesignationTypeBL _designationType;
    private readonly ICouncilBL _council;
    private readonly IRegistrationStatusBL _registrationStatus;
    private readonly IInstitutionNatureBL _institutionNature;
    private readonly IUnitSubTypeBL _unitSubType;
    private readonly ICommentTypeBL _commentType;
    private readonly ICityBL _city;
    private readonly IPersonBL _person;
    private readonly IInstitutionAddressBL _instaddress;
    private readonly IAddressBL _address;
    private readonly IAddressTypeBL _addressType;
    private readonly IInstitutionPhoneBL _contactPhone;
    private readonly IContactPhoneBL _phone;
    private readonly IInstitutionEmailBL _contactEmail;
    private readonly IInstitutionUnitBL _unit;
    private readonly IPhoneTypeBL _phoneType;
    private readonly IEmailTypeBL _emailType;
    private readonly ICountryBL _country;
    private readonly IProfessionBL _profession;
    /// <summary>
    /// Supplies the role ids used in the access checks, the default country for city and country
    /// lookups, and the organisation, category and line item used when invoicing a registration.
    /// </summary>
    private readonly IAppConfig _config;
    private readonly IGenderBL _gender;
    private readonly ITitleBL _title;
    private readonly ICommentBL _comment;
    private readonly IPractitionerInstitutionBL _practInst;
    private readonly IPractitionerStatusBL _status;
    private readonly IPractitionerBL _practitioner;
    private readonly IInstitutionClassBL _instclass;
    private readonly IInvoiceBL _invoice;
    private readonly IUploadBL _document;
    private readonly ICertificateBL _certificate;
    private readonly ICertificateReprintBL _certificateReprint;
    /// <summary>
    /// Needed because the login session lookup takes the current HttpContext rather than reading it
    /// from the controller.
    /// </summary>
    private readonly IHttpContextAccessor _httpContext;
    private readonly ILogger<InstitutionController> _logger;
    private readonly IAuditLogBL _audit;
    /// <summary>
    /// Holds, approves and applies change requests; Edit, SetInstitutionDetail, UpdateEmail,
    /// existing-phone updates and UpdateConditions route their writes through it.
    /// </summary>
    private readonly IChangeRequestBL _changeRequest;

    /// <summary>
    /// Takes every collaborator from dependency injection and only stores it, so the assignment
    /// order below has no effect.
    /// </summary>
    public InstitutionController(IInstitutionBL institution, ILoginSessionBL user, IHttpContextAccessor httpContext,
        IInstitutionTypeBL institutionType, IInstitutionSubTypeBL institutionSubType, IDesignationTypeBL designationType,
        ICouncilBL council, IRegistrationStatusBL registrationStatus, IInstitutionNatureBL institutionNature,
        IUnitSubTypeBL unitSubType, ICommentTypeBL commentType, ICityBL city, IPersonBL person, IInstitutionAddressBL instaddress,
        IAddressTypeBL addressType, IInstitutionPhoneBL contactPhone, IContactPhoneBL phone, IInstitutionEmailBL contactEmail,
        IInstitutionUnitBL unit, IAddressBL address, IPhoneTypeBL phoneType, IEmailTypeBL emailType, ICountryBL country,
        IProfessionBL profession, IAppConfig config, IGenderBL gender, ITitleBL title, ICommentBL comment, IPractitionerStatusBL status,
        IPractitionerBL practitioner, IInstitutionClassBL instclass, IInvoiceBL invoice, IUploadBL document, ICertificateBL certificate, ICertificateReprintBL certificateReprint,
        IPractitionerInstitutionBL practInst, ILogger<InstitutionController> logger, IAuditLogBL audit, IChangeRequestBL changeRequest)
    {
        _unit = unit;
        _user = user;
        _config = config;
        _city = city;
        _person = person;
        _gender = gender;
        _status = status;
        _title = title;
        _comment = comment;
        _logger = logger;
        _address = address;
        _phoneType = phoneType;
        _emailType = emailType;
        _country = country;
        _council = council;
        _instaddress = instaddress;
        _addressType = addressType;
        _contactPhone = contactPhone;
        _phone = phone;
        _contactEmail = contactEmail;
        _practitioner = practitioner;
        _profession = profession;
        _certificate = certificate;
        _instclass = instclass;
        _httpContext = httpContext;
        _practInst = practInst;
        _institution = institution;
        _institutionType = institutionType;
        _institutionSubType = institutionSubType;
        _designationType = designationType;
        _registrationStatus = registrationStatus;
        _institutionNature = institutionNature;
        _unitSubType = unitSubType;
        _commentType = commentType;
        _invoice = invoice;
        _document = document;
        _certificateReprint = certificateReprint;
        _audit = audit;
        _changeRequest = changeRequest;
    }
    
    /// <summary>
    /// Returns only the grid page; the request argument is not read here, and the rows are served
    /// separately by GetInstitutionList.
    /// </summary>
    public IActionResult InstitutionList(DataTablesRequest request)
    {
        return View();
    }
	/// <summary>
	/// Builds a DataTables JSON reply and echoes draw back so the client can match replies to
	/// requests. Practitioners see only institutions linked to their own person id. Every other
	/// role gets paging, searching and sorting done by the business layer.
	/// </summary>
	[HttpGet]
	public async Task<IActionResult> GetInstitutionList(DataTablesRequest request)
    {
        var sortColumn = request.SortColumn;
        var sortOrder = request.SortOrder;

        // The practitioner branch ignores SearchTerm and the sort settings; only paging is applied
        // to its list.
        if (LoggedInUser.RoleId == _config.Security.Role.Practitioner)
        {
            // Get all institutions for this practitioner (no pagination)
            var practInstitutions = await _institution.GetByPractitioner(LoggedInUser.PersonId, true);

            // Paging assumes PageNumber starts at 1: with PageNumber 3 and PageSize 10,
            // Skip(20).Take(10) returns rows 21 to 30, and a page past the end gives an empty
            // list. The full count is kept before paging because it is reported as both the total
            // and the filtered count.
            var filteredCount = practInstitutions.Count;

            // Apply pagination manually
            var paginatedInstitutions = practInstitutions
                .Skip((request.PageNumber - 1) * request.PageSize)
                .Take(request.PageSize)
                .ToList();

            // Map the manually paginated result
            var mappedInstitutions = paginatedInstitutions.Select(item => MapInstitution(item)).ToList();

            return Json(new
            {
                draw = request.Draw,
                recordsTotal = filteredCount,
                recordsFiltered = filteredCount,
                data = mappedInstitutions
            });
        }
        else // All other roles can see general institutions with optimized server-side processing
        {
            // The first argument passes status true, as the lookups in SetViewBags do. In the
            // returned tuple, Item1 is the page of institutions and Item2 and Item3 feed
            // recordsTotal and recordsFiltered.
            var result = await _institution.GetByStatusOptimized(
                true, 
                request.PageNumber, 
                request.PageSize, 
                request.SearchTerm, 
                sortColumn, 
                sortOrder);

            // Map the result
            var mappedInstitutions = result.Item1.Select(item => MapInstitution(item)).ToList();

            return Json(new
            {
                draw = request.Draw,
                recordsTotal = result.Item2,
                recordsFiltered = result.Item3,
                data = mappedInstitutions
            });
        }
    }

	// Helper method to map institution to view model
	private object MapInstitution(Institution item)
	{
        // Each nullable string and navigation property falls back to an empty string, so a row
        // with missing lookups still serialises with every column present. The Manage link passes
        // flag 0, which makes Edit load the institution by id without importing it. A missing
        // RegistrationDate gives an empty cell; otherwise it shows as day, short month name and
        // four-digit year.
        return new
        {
            Action = $"<a href='{Url.Action("edit","institution" , new { id = item.InstitutionId, flag = 0 }) }' " +
                  $"class='btn btn-info btn-xs me-1'><i class='fa fa-edit'></i> Manage</a>" +
                  $"<a href='{Url.Action("documentlist","upload" , new {  id = item.InstitutionId })}' " +
                  $"class='btn btn-secondary btn-xs'><i class='fa fa-box-arrow-up'></i> Documents</a>",
            RegistrationNumber = item.RegistrationNumber ?? "",
            InstitutionName = item.InstitutionName ?? "",
            InstitutionType = item.InstitutionType?.InstitutionTypeName ?? "",
            InstitutionSubType = item.InstitutionSubType?.InstitutionSubTypeName ?? "",
            DesignationType = item.DesignationType?.DesignationTypeName ?? "",
            Council = item.Council?.CouncilName ?? "",
            RegistrationDate = item.RegistrationDate.HasValue
                ? item.RegistrationDate.Value.ToString("dd MMM yyyy")
                : "",
            Status = item.Status?.StatusName ?? ""
        };
    }

    /// <summary>
    /// Practitioners are redirected to the general list; for other roles the requested status
    /// string is put in ViewBag for the view.
    /// </summary>
    public IActionResult InstitutionListStatus(string status)
    {
        if (_config.Security.Role.Practitioner == LoggedInUser.RoleId)
        {
            return RedirectToAction("InstitutionList");
        }

        ViewBag.Status = status;
        return View();
    }

    /// <summary>
    /// Practitioners get the same result as GetInstitutionList, so the status argument does not
    /// filter their rows. Other roles get the usual paging, search and sort, narrowed by the
    /// business layer to the given status string.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetInstitutionListStatus(string status, DataTablesRequest request)
    {
        ViewBag.Status = status;
        if (_config.Security.Role.Practitioner == LoggedInUser.RoleId) return await GetInstitutionList(request);
        
        int recordsTotal = 0, recordsFiltered = 0;
        
        var result = await _institution.GetByFilteredStatusOptimized(
            true, 
            request.PageNumber, 
            request.PageSize, 
            request.SearchTerm,
            request.SortColumn, 
            request.SortOrder, 
            status); // Pass status to target specific status

        // string.Format with a null RegistrationDate yields an empty string. Otherwise the custom
        // format after the colon, leading space included, puts a space before the day.
        var data = result.Item1.Select(item => new
        {
            Action = $"<a href='{Url.Action("edit","institution" , new { id = item.InstitutionId, flag = 0 }) }' class='btn btn-info btn-xs edit'><i class='fa fa-edit'></i> Manage</a> " +
                     $"<a href='{Url.Action("documentlist", "upload", new { id = item.InstitutionId })}' class='btn btn-secondary btn-xs edit'><i class='fa fa-box-arrow-up'></i> Documents</a>",
            RegistrationNumber = item.RegistrationNumber,
            InstitutionName = item.InstitutionName,
            InstitutionType = item.InstitutionType.InstitutionTypeName,
            InstitutionSubType = item.InstitutionSubType.InstitutionSubTypeName,
            DesignationType = item.DesignationType.DesignationTypeName,
            Council = item.Council.CouncilName,
            RegistrationDate = string.Format("{0: dd MMM yyyy}", item.RegistrationDate),
            Status = item.Status.StatusName
        }).ToList();

        recordsTotal = result.Item2;
        recordsFiltered = result.Item3;
        var response = new
        {
            draw = request.Draw,
            recordsTotal = recordsTotal,
            recordsFiltered = recordsFiltered,
            data = data
        };
        return Json(response);
    }

    /// <summary>
    /// Only the deputy secretary-general role may open this page; any other role is sent to the
    /// general list.
    /// </summary>
    public IActionResult InstitutionInspection()
    {
        if (_config.Security.Role.DeputySecretaryGeneral != LoggedInUser.RoleId)
        {
            return RedirectToAction("InstitutionList");
        }

        return View();
    }

    /// <summary>
    /// Lists institutions the business layer matches to the literal status "Pending Inspection",
    /// the same text written into each row's Status column.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetInstitutionInspection(DataTablesRequest request)
    {
        // A practitioner calling this data endpoint receives a redirect to the list page instead
        // of grid JSON.
        if (_config.Security.Role.Practitioner == LoggedInUser.RoleId) return RedirectToAction("InstitutionList");
        int recordsTotal = 0, recordsFiltered = 0;
        
        var result = await _institution.GetByFilteredStatusOptimized(
            true, 
            request.PageNumber, 
            request.PageSize, 
            request.SearchTerm,
            request.SortColumn, 
            request.SortOrder, 
            "Pending Inspection"); // Pass status to target specific status

        // Rows are built in a loop rather than a projection because each one needs an awaited
        // document lookup.
        var data = new List<object>();

        foreach (var item in result.Item1)
        {
            // Documents are fetched one institution at a time, so a page of 10 rows costs 10
            // awaited calls after the list query.
            var documents = await _document.GetInstitutionDocuments(item.InstitutionId);
            string action;
            // The Inspected button, which calls the client-side markAsInspected function with the
            // institution id, appears only when a document with DocumentTypeId 9 is attached;
            // otherwise the row offers just the Documents link.
            if (documents.Any(d => d.DocumentTypeId == 9))
                action = $"<a href='javascript:void(0);' onclick='markAsInspected({item.InstitutionId})' class='btn btn-info btn-xs edit'>Inspected</a> " +
                         $"<a href='{Url.Action("documentlist", "upload", new { id = item.InstitutionId })}' class='btn btn-secondary btn-xs edit'>Documents</a>";
            else
                action = $"<a href='{Url.Action("documentlist", "upload", new { id = item.InstitutionId })}' class='btn btn-secondary btn-xs edit'><i class='fa fa-box-arrow-up'></i> Documents</a>";

            data.Add(new
            {
                RegistrationNumber = item.RegistrationNumber,
                InstitutionName = item.InstitutionName,
                CouncilName = item.Council.CouncilName,
                Status = "Pending Inspection",
                RegistrationDate = string.Format("{0: dd MMM yyyy}", item.RegistrationDate),
                Manage = action
            });
        }

        recordsTotal = result.Item2;
        recordsFiltered = result.Item3;
        var response = new
        {
            draw = request.Draw,
            recordsTotal = recordsTotal,
            recordsFiltered = recordsFiltered,
            data = data
        };
        return Json(response);
    }
	/// <summary>
	/// Loads every lookup list the institution forms use and puts each in ViewBag as a SelectList,
	/// preselecting the matching id argument when one is given. A null id leaves that list without
	/// a selected item. All 20 lookups are awaited one after another whatever ids are passed, so
	/// every call costs the same number of queries.
	/// </summary>
	private async Task SetViewBags(
		int? institutionTypeId = null, 
		int? institutionSubTypeId = null,
		int? designationTypeId = null, 
		int? councilId = null, 
		int? statusId = null, 
		int? institutionNatureId = null,
		int? unitSubTypeId = null, 
		int? commentTypeId = null, 
		int? cityId = null, 
		int? personId = null, 
		int? addressTypeId = null,
        int? phoneTypeId = null, 
		int? emailTypeId = null, 
		int? countryId = null, 
		int? professionId = null, 
		int? titleId = null, 
		int? genderId = null,
		int? pracStatusId = null, 
		int? classId = null, 
		int? invoiceId = null, 
		int? practitionerId = null)
	{
        var institutionTypeList = await _institutionType.GetByStatus(true);
		var institutionSubTypeList = await _institutionSubType.GetByStatus(true);
		var designationTypeList = await _designationType.GetByStatus(true);
		var councilList = await _council.GetByStatus(true);
		var statusList = await _registrationStatus.GetByStatus(true);
		var institutionNatureList = await _institutionNature.GetByStatus(true);
		var unitSubTypeList = await _unitSubType.GetByStatus(true);
		var commentTypeList = await _commentType.GetByStatus(true);
		// Cities always come from the configured default country; the countryId argument only
		// preselects the country dropdown.
		var cityList = await _city.GetByCountry(_config.DefaultCountryId, true);
		// The person dropdown shows only LastName as its text, so users sharing a last name look
		// the same in the list.
		var personList = await _person.GetUsers();
		var addressTypeList = await _addressType.GetByStatus(true);
		var phoneTypeList = await _phoneType.GetByStatus(true);
		var emailTypeList = await _emailType.GetByStatus(true);
		var countryList = await _country.GetByStatus(true);
		var professionList = await _profession.GetByStatus(true);
		var genderList = await _gender.GetByStatus(true);
		var pracStatusList = await _status.GetByStatus(true);
		var titleList = await _title.GetByStatus(true);
		var classList = await _instclass.GetByStatus(true);
		// Practitioners are filtered by the int value of Status.Active, while the other lookups
		// pass true.
		var practitioners = await _practitioner.GetAllByStatus((int)Status.Active);
		// IsPrimary is a fixed No/Yes list with values "0" and "1" and is never preselected.
		var isPrimaryList = new List<SelectListItem>
		{
			new SelectListItem { Text = "No", Value = "0" },
			new SelectListItem { Text = "Yes", Value = "1" }
		};

		ViewBag.InstitutionTypeList = new SelectList(institutionTypeList, "InstitutionTypeId", "InstitutionTypeName", institutionTypeId);
		ViewBag.InstitutionSubTypeList = new SelectList(institutionSubTypeList, "InstitutionSubTypeId", "InstitutionSubTypeName", institutionSubTypeId);
		ViewBag.DesignationTypeList = new SelectList(designationTypeList, "DesignationTypeId", "DesignationTypeName", designationTypeId);
		ViewBag.CouncilList = new SelectList(councilList, "CouncilId", "CouncilName", councilId);
		ViewBag.StatusList = new SelectList(statusList, "StatusId", "StatusName", statusId);
		ViewBag.InstitutionNatureList = new SelectList(institutionNatureList, "InstitutionNatureId", "NatureOfInstitution", institutionNatureId);
		ViewBag.UnitSubTypeList = new SelectList(unitSubTypeList, "UnitSubTypeId", "UnitSubTypeName", unitSubTypeId);
		ViewBag.CommentTypeList = new SelectList(commentTypeList, "CommentTypeId", "CommentTypeName", commentTypeId);
		ViewBag.CityList = new SelectList(cityList, "CityId", "CityName", cityId);
		ViewBag.PersonList = new SelectList(personList, "PersonId", "LastName", personId);
		ViewBag.AddressTypeList = new SelectList(addressTypeList, "AddressTypeId", "AddressTypeName", addressTypeId);
        ViewBag.PhoneTypeList = new SelectList(phoneTypeList, "PhoneTypeId", "PhoneTypeName", phoneTypeId);
        ViewBag.EmailTypeList = new SelectList(emailTypeList, "EmailTypeId", "EmailTypeName", emailTypeId);
		ViewBag.CountryList = new SelectList(countryList, "CountryId", "CountryName", countryId);
		ViewBag.ProfessionList = new SelectList(professionList, "ProfessionId", "ProfessionName", professionId);
		ViewBag.PracStatusList = new SelectList(pracStatusList, "StatusId", "StatusName", pracStatusId);
		ViewBag.TitleList = new SelectList(titleList, "TitleId", "TitleName", titleId);
		ViewBag.GenderList = new SelectList(genderList, "GenderId", "GenderName", genderId);
		ViewBag.InstitutionClassList = new SelectList(classList, "InstitutionClassId", "InstitutionClassName", classId);
		ViewBag.PractitionerList = new SelectList(practitioners, "PractitionerId", "DisplayName", practitionerId);
		ViewBag.IsPrimary = isPrimaryList;
	}
	/// <summary>
	/// Renders an empty InstitutionDto with the default country preselected in the country
	/// dropdown.
	/// </summary>
	[HttpGet]
    public async Task<IActionResult> Add()
    {
        var countryId = _config.DefaultCountryId;
         await SetViewBags(countryId: countryId);
        return View("add", new InstitutionDto());
    }
    /// <summary>
    /// Save returns the new institution's key when it is positive; any other value is shown with
    /// the already-exists message. Only a positive result is audited and redirects to the list.
    /// </summary>
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Add(InstitutionDto input)
    {
        try
        {
            var result = await _institution.Save(SetAudit(input));
            // The message added here only appears when ErrorView re-renders the form; a positive
            // result redirects, and ModelState does not survive the redirect.
            ModelState.AddModelError("", result > 0 ? string.Empty : SystemMessages.Message.AddAlreadyExist);

            if (result > 0)
            {
                // The audit uses the returned key as its primary key and records the submitted
                // input, with lookup ids turned into names inside auditInstitution.
                await auditInstitution(result.ToString(), "CREATE", input);
            }

            return result > 0 ? RedirectToAction("institutionlist", "institution") : await ErrorView(input);
        }
        catch (Exception ex)
        {
            // Any exception is caught here, including one from the audit after a successful save,
            // and the form is re-rendered with the generic error.
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return await ErrorView(input);
        }
    }


	/// <summary>
	/// With flag 0, the institution whose id is given is opened. Any other number first calls
	/// Import with that id and the user's email, and the id Import returns is the one loaded.
	/// Convert.ToInt32 turns a null flag into 0, so leaving flag out behaves like flag 0. A
	/// non-numeric id or flag throws and ends in the redirect below.
	/// </summary>
	[HttpGet]
	public async Task<IActionResult> Edit(string id, string flag)
	{
		try
		{
			int institutionId = 0;
			if (Convert.ToInt32(flag) == 0)
			{
				institutionId = int.Parse(id);
			}
			else
			{
				institutionId = await _institution.Import(int.Parse(id), LoggedInUser.EmailAddress);
			}

			// Each related collection is loaded with its own awaited call before the edit model is
			// built.
			var result = await _institution.GetById(institutionId);
			var address = await _instaddress.GetAddress(institutionId);
			var contactPhone = await _contactPhone.GetContactPhones(institutionId);
			var contactEmail = await _contactEmail.GetContactEmails(institutionId);
			var institutionUnit = await _unit.GetInstitutionUnits(institutionId);
			var practitioner = await _practitioner.GetPractitionerInCharge(institutionId);
			var practitioners = await _practitioner.GetAllByInstitutionId(institutionId);
			// Comments are fetched for the current user's role id, so users in different roles may
			// see different comment sets for the same institution.
			var comments = await _comment.GetComments(institutionId, _user.GetUser(_httpContext.HttpContext).RoleId);
			var certificates = await _certificate.GetAllByInstitutionId(institutionId);

			var model = new InstitutionEditModel
			{
				Institution = result,
				Address = address,
				ContactPhone = contactPhone,
				ContactEmail = contactEmail,
				InstitutionUnit = institutionUnit,
				Practitioner = practitioner,
				Practitioners = practitioners,
				Comment = comments,
				Certificates = certificates
			};

			// Preselections come from the institution and from its practitioner in charge; the
			// country dropdown always gets the configured default.
			await SetViewBags(
				institutionTypeId: result.InstitutionTypeId,
				institutionSubTypeId: result.InstitutionSubTypeId,
				designationTypeId: result.DesignationTypeId,
				councilId: result.CouncilId,
				statusId: result.StatusId,
				institutionNatureId: result.InstitutionNatureId,
				professionId: practitioner.ProfessionId,
				genderId: practitioner.GenderId,
				titleId: practitioner.TitleId,
				pracStatusId: practitioner.StatusId,
                countryId: _config.DefaultCountryId,
				classId: result.InstitutionClassId);


			// A loaded record whose InstitutionId is 0 or less sends the user back to the list
			// instead of showing the page.
			return result.InstitutionId > 0 ? View(model) : RedirectToAction("institutionlist", "institution");
		}
		catch (Exception ex)
		{
			// The redirect discards ModelState, so after a failed load the user lands on the list
			// without the error text.
			_logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
			ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
			return RedirectToAction("institutionlist", "institution");
		}
	}
    /// <summary>
    /// Leaves the institution record untouched and records a pending change request. Its
    /// OriginalData is the stored record and its ProposedData is the submitted form, both
    /// serialised with Newtonsoft.Json.
    /// </summary>
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Edit(InstitutionDto input)
    {
        try
        {
            var institution = await _institution.GetById(input.InstitutionId);
            if (institution == null)
            {
                ModelState.AddModelError("", "Institution not found");
                return await ErrorView(input);
            }

            // SetAudit stamps CreatedBy and UpdatedBy with the current user before serialisation,
            // so the proposed data carries the editor's email.
            input = SetAudit(input);
            
            var changes = new System.Text.StringBuilder();
            // Only the name is compared. Renaming 'A' to 'B' gives "Institution Name changed from
            // 'A' to 'B'. ", and any other edit falls back to the generic description below.
            if (institution.InstitutionName != input.InstitutionName)
                changes.Append($"Institution Name changed from '{institution.InstitutionName}' to '{input.InstitutionName}'. ");
            
            var changeDescription = changes.ToString();
            if (string.IsNullOrEmpty(changeDescription))
                changeDescription = "Institution details updated";

            // The request starts as "Pending" with the submitter and creator both set to the
            // current user and the submission time taken from the server's local clock.
            var changeRequest = new ChangeRequest
            {
                EntityType = "Institution",
                EntityId = input.InstitutionId,
                ChangeType = "Update",
                SubmittedBy = LoggedInUser.EmailAddress,
                CreatedBy = LoggedInUser.EmailAddress,
                ChangeDescription = changeDescription,
                Status = "Pending",
                SubmissionDate = DateTime.Now
            };

            changeRequest.OriginalData = Newtonsoft.Json.JsonConvert.SerializeObject(institution);
            changeRequest.ProposedData = Newtonsoft.Json.JsonConvert.SerializeObject(input);

            var result = await _changeRequest.Save(changeRequest);

            // A positive id from Save counts as submitted; TempData keeps the success message
            // across the redirect to the list.
            if (result > 0)
            {
                TempData["Message"] = "Your changes have been submitted for approval.";
                TempData["MessageType"] = "success";
                return RedirectToAction("institutionlist", "institution");
            }

            ModelState.AddModelError("", "Failed to submit change request");
            return await ErrorView(input);
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return View("add", input);
        }
    }
    /// <summary>
    /// Passes the email input and the updatedBy value bound from the request to the change request
    /// layer. Success goes to the list. A false result or an exception returns to the institution's
    /// edit page with a TempData error, using id 0 when the input is null.
    /// </summary>
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> UpdateEmail(ContactEmailInputDto emailInput , string updatedBy)
    {
        try
        {
            // Instead of directly updating, create a change request
            var result = await _changeRequest.UpdateContactEmail(emailInput , updatedBy);
            ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.UpdateFailed);

            if (result)
            {
                return RedirectToAction("institutionlist", "institution");
            }
            else
            {
                TempData["ErrorMessage"] = SystemMessages.Message.UpdateFailed;
                return RedirectToAction("edit", "institution", new { id = emailInput?.InstitutionId ?? 0, flag = 0 });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            TempData["ErrorMessage"] = SystemMessages.Message.ErrorMessage;
            return RedirectToAction("edit", "institution", new { id = emailInput?.InstitutionId ?? 0, flag = 0 });
        }
    }

    /// <summary>
    /// A PhoneId of Guid.Empty marks a new phone. A contact phone row gets a fresh Guid and is then
    /// linked to the institution, and both writes happen at once without a change request. An
    /// existing phone goes through UpdateContactPhone in the change request layer.
    /// </summary>
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> UpdatePhone(ContactPhoneInputDto phoneInput, string updatedBy)
    {
        try
        {
            // For non-existing phones (new phone)
            if (phoneInput.PhoneId == Guid.Empty)
            {
                // The new phone is always created active and stamped with the current user's
                // email, whatever the form sends for those fields.
                var saveInput = new ContactPhone
                {
                    PhoneId = Guid.NewGuid(),
                    PhoneTypeId = phoneInput.PhoneTypeId,
                    CountryId = phoneInput.CountryId,
                    Number = phoneInput.Number,
                    IsPrimary = phoneInput.IsPrimary,
                    Active = true,
                    CreatedBy = LoggedInUser.EmailAddress
                };
                
                // Save the new phone
                var phoneId = await _phone.Save(saveInput);
                
                // Link phone to institution
                var institutionPhone = new InstitutionPhone
                {
                    InstitutionId = phoneInput.InstitutionId,
                    PhoneId = phoneId
                };
                
                // phoneResult reflects only the link save; the phone row from the previous call
                // already exists even when linking fails.
                var phoneResult = await _contactPhone.Save(institutionPhone);
                
                // The reply carries a redirectUrl that reopens the edit page on the
                // institution-contact tab.
                return Json(new {
                    success = phoneResult,
                    message = phoneResult ? "Phone added successfully" : SystemMessages.Message.UpdateFailed,
                    redirectUrl = Url.Action("edit", "institution", new  { id = phoneInput.InstitutionId, flag = 0 , tab = "institution-contact"})
                });
            }
            
            // For existing phones
            var result = await _changeRequest.UpdateContactPhone(phoneInput, updatedBy);
            
            // For AJAX requests, return JSON
            if (Request.Headers["X-Requested-With"] == "XMLHttpRequest")
            {
                // Callers sending the X-Requested-With: XMLHttpRequest header get a JsonFeedback
                // with no redirect URL; other callers fall through to the reply below, which
                // includes one.
                return Json(new JsonFeedback
                {
                    Message = result ? "Phone updated successfully" : SystemMessages.Message.UpdateFailed,
                    Success = result
                });
            }
            
            // For regular form submissions, keep a failure message
            if (!result)
            {
                TempData["ErrorMessage"] = SystemMessages.Message.UpdateFailed;
            }
            return Json(new
            {
                success = result,
                message = result ? "Phone edited successfully" : SystemMessages.Message.UpdateFailed,
                redirectUrl = Url.Action("edit", "institution", new { id = phoneInput.InstitutionId, flag = 0 , tab = "institution-contact"})
            });
        }
        catch (Exception ex)
        {
            // The exception path repeats the header check: XMLHttpRequest callers get a failed
            // JsonFeedback, and others are redirected to the edit page, with id 0 if the input is
            // null.
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            
            // For AJAX requests, return JSON
            if (Request.Headers["X-Requested-With"] == "XMLHttpRequest")
            {
                return Json(new JsonFeedback
                {
                    Message = SystemMessages.Message.ErrorMessage,
                    Success = false
                });
            }
            
            // For regular form submissions
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            TempData["ErrorMessage"] = SystemMessages.Message.ErrorMessage;
            return RedirectToAction("edit", "institution", new { id = phoneInput?.InstitutionId ?? 0, flag = 0 });
        }
    }

	/// <summary>
	/// Shows the confirmation view for one institution; a non-numeric id throws and returns to the
	/// list.
	/// </summary>
	[HttpGet]
	public async Task<IActionResult> Delete(string id)
	{
		try
		{
			var institutionId = int.Parse(id);
			var result = await _institution.GetById(institutionId);
			return View(result);
		}
		catch (Exception ex)
		{
			_logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
			ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
			return RedirectToAction("institutionlist", "institution");
		}
	}
    /// <summary>
    /// A soft delete: Active is set to false and UpdateStatus stores it, so the record stays in
    /// storage. A non-positive result re-renders the delete view with the posted input.
    /// </summary>
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(InstitutionDto input)
    {
        try
        {
            input.Active = false;
            var updateInput = SetAudit(input);
            var result = await _institution.UpdateStatus(updateInput);
            return result > 0 ? RedirectToAction("institutionlist", "institution") : View(input);
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return View(input);
        }
    }

    /// <summary>
    /// Re-renders the add view with the posted input. Only type, subtype and designation are
    /// preselected again, plus the default country; every other dropdown comes back without a
    /// selection. Edit also uses it, so a failed edit shows the add view.
    /// </summary>
    private async Task<IActionResult> ErrorView(InstitutionDto input)
    {
        var institutionTypeId = input.InstitutionTypeId;
        var institutionSubTypeId = input.InstitutionSubTypeId;
        var designationTypeId = input.DesignationTypeId;
        await SetViewBags(institutionTypeId: institutionTypeId, institutionSubTypeId: institutionSubTypeId,
            designationTypeId: designationTypeId, countryId: _config.DefaultCountryId);
        return View("add" , input);
    }
    /// <summary>
    /// Changes and returns the same DTO instance, so the caller's object carries the stamps even if
    /// the return value is ignored.
    /// </summary>
    private InstitutionDto SetAudit(InstitutionDto input)
    {
        input.CreatedBy = LoggedInUser.EmailAddress;
        input.UpdatedBy = LoggedInUser.EmailAddress;
        return input;
    }
	/// <summary>
	/// Takes the institution as a JSON string, checks the stored record exists, and saves a pending
	/// change request instead of updating. A null deserialisation result returns the update-failed
	/// reply; malformed JSON throws and is answered from the catch.
	/// </summary>
	[HttpPost]
	public async Task<IActionResult> SetInstitutionDetail(string input)
	{
		try
		{
			var institution = JsonConvert.DeserializeObject<InstitutionDto>(input);
			if (institution != null)
			{
				var existingInstitution = await _institution.GetById(institution.InstitutionId);
				if (existingInstitution == null)
				{
					return Json(new JsonFeedback { Message = "Institution not found", Success = false });
				}

				// Set update metadata
				institution.UpdatedBy = LoggedInUser.EmailAddress;

				// Track what changes were made (build description but don't update record yet)
				var changeDescription = new System.Text.StringBuilder();
                
				// Name and code are checked separately, so changing both gives "Institution Name
				// changed. Institution Code changed. "; other fields are not described.
				if (existingInstitution.InstitutionName != institution.InstitutionName)
					changeDescription.Append($"Institution Name changed. ");
				
				if (existingInstitution.InstitutionCode != institution.InstitutionCode)
					changeDescription.Append($"Institution Code changed. ");

				var description = changeDescription.ToString();
				if (string.IsNullOrEmpty(description))
					description = "Institution details updated";

				// Create change request with proposed data but DON'T update the record yet
				var changeRequest = new ChangeRequest
				{
					EntityType = "Institution",
					EntityId = institution.InstitutionId,
					ChangeType = "Update",
					SubmittedBy = LoggedInUser.EmailAddress,
					CreatedBy = LoggedInUser.EmailAddress,
					ChangeDescription = description,
					Status = "Pending",
					SubmissionDate = DateTime.Now
				};

				// The snapshots are set through helper methods on ChangeRequest rather than the
				// direct JsonConvert calls Edit uses.
				changeRequest.SetOriginalData(existingInstitution);
				changeRequest.SetProposedData(institution);

				var result = await _changeRequest.Save(changeRequest);

				return Json(new JsonFeedback 
				{ 
					Message = result > 0 ? "Your changes have been submitted for approval." : "Failed to submit change request", 
					Success = result > 0 
				});
			}
			return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
		}
		catch (Exception ex)
		{
			_logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
			return Json(new JsonFeedback { Message = SystemMessages.Message.ErrorMessage, Success = false });
		}
	}

	/// <summary>
	/// An invoice is raised only after a positive registration result. It uses the configured
	/// organisation, category and registration line item for the institution id taken from the
	/// posted JSON. A non-positive result gets the minimum-requirements message.
	/// </summary>
	[HttpPost]
    public async Task<IActionResult> Register(string input)
    {
        try
        {
            var institution = JsonConvert.DeserializeObject<InstitutionDto>(input);
            if (institution != null)
            {
                institution.UpdatedBy = LoggedInUser.EmailAddress;
                var result = await _institution.Register(institution);
                if (result > 0)
                {
                    // If CreateInvoice throws, the catch returns the generic error even though
                    // registration has already succeeded.
                    await _invoice.CreateInvoice(_config.OrganisationId, institution.InstitutionId, _config.CategoryId , _config.RegistrationLineItem,  LoggedInUser.EmailAddress);
                }
                return Json(new JsonFeedback { Message = result > 0 ? SystemMessages.Message.UpdateSuccessful : SystemMessages.Message.MinimumRegistrationRecquirementsNotCompleted, Success = true });
            }
            return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            return Json(new JsonFeedback { Message = SystemMessages.Message.ErrorMessage, Success = false });
        }
    }
    /// <summary>
    /// Stamps UpdatedBy with the current user and passes the DTO to the business layer's Renew; the
    /// message distinguishes a positive result from any other.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> Renew(string input)
    {
        try
        {
            var institution = JsonConvert.DeserializeObject<InstitutionDto>(input);
            if (institution != null)
            {
                institution.UpdatedBy = LoggedInUser.EmailAddress;
                var result = await _institution.Renew(institution);
                return Json(new JsonFeedback { Message = result > 0 ? SystemMessages.Message.UpdateSuccessful : SystemMessages.Message.MinimumRegistrationRecquirementsNotCompleted, Success = true });
            }
            return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            return Json(new JsonFeedback { Message = SystemMessages.Message.ErrorMessage, Success = false });
        }
    }

    /// <summary>
    /// Same pattern as Renew, calling Closure. A null deserialisation result and any exception both
    /// reply with the missing inspection report message.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> Closure(string input)
    {
        try
        {
            var institution = JsonConvert.DeserializeObject<InstitutionDto>(input);
            if (institution != null)
            {
                institution.UpdatedBy = LoggedInUser.EmailAddress;
                var result = await _institution.Closure(institution);
                return Json(new JsonFeedback { Message = result > 0 ? SystemMessages.Message.UpdateSuccessful : SystemMessages.Message.MinimumRegistrationRecquirementsNotCompleted, Success = true });
            }
            return Json(new JsonFeedback { Message = "Missing Inspection report", Success = false });
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            return Json(new JsonFeedback { Message = "Missing Inspection report", Success = false });
        }
    }

    /// <summary>
    /// Calls Inspect with the posted institution; it answers null input and exceptions with the
    /// same inspection-report message as Closure.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> Inspect(string input)
    {
        try
        { 
            var institution = JsonConvert.DeserializeObject<InstitutionDto>(input);
            if (institution != null)
            {
                institution.UpdatedBy = LoggedInUser.EmailAddress;
                var result = await _institution.Inspect(institution);
                return Json(new JsonFeedback { Message = result > 0 ? SystemMessages.Message.UpdateSuccessful : SystemMessages.Message.MinimumRegistrationRecquirementsNotCompleted, Success = true });
            }
            return Json(new JsonFeedback { Message = "Missing Inspection report", Success = false });
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            return Json(new JsonFeedback { Message = "Missing Inspection report", Success = false });
        }
    }

    /// <summary>
    /// Calls Inspected with the posted institution; null input and exceptions both give the
    /// update-failed message.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> Inspected(string input)
    {
        try
        {
            var institution = JsonConvert.DeserializeObject<InstitutionDto>(input);
            if (institution != null)
            {
                institution.UpdatedBy = LoggedInUser.EmailAddress;
                var result = await _institution.Inspected(institution);
                return Json(new JsonFeedback { Message = result > 0 ? SystemMessages.Message.UpdateSuccessful : SystemMessages.Message.MinimumRegistrationRecquirementsNotCompleted, Success = true });
            }
            return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
        }
    }

    /// <summary>
    /// Calls the business layer's Renewal, which is separate from Renew. Success here follows the
    /// result and is true only when it is positive.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> RequestRenewal(string input)
    {
        try
        {
            var institution = JsonConvert.DeserializeObject<InstitutionDto>(input);
            if (institution != null)
            {
                institution.UpdatedBy = LoggedInUser.EmailAddress;
                var result = await _institution.Renewal(institution);
                return Json(new JsonFeedback { Message = result > 0 ? SystemMessages.Message.UpdateSuccessful : SystemMessages.Message.UpdateFailed, Success = result > 0 });
            }
            return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
        }

    }
    /// <summary>
    /// Calls ReOpen with the posted institution; null input and exceptions both give the
    /// update-failed reply.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> ReOpen(string input)
    {
        try
        {
            var institution = JsonConvert.DeserializeObject<InstitutionDto>(input);
            if (institution != null)
            {
                institution.UpdatedBy = LoggedInUser.EmailAddress;
                var result = await _institution.ReOpen(institution);
                return Json(new JsonFeedback { Message = result > 0 ? SystemMessages.Message.UpdateSuccessful : SystemMessages.Message.MinimumRegistrationRecquirementsNotCompleted, Success = true });
            }
            return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
        }
    }

    /// <summary>
    /// Calls Approve; a non-positive result returns the approval-not-successful message.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> Approve(string input)
    {
        try
        {
            var institution = JsonConvert.DeserializeObject<InstitutionDto>(input);
            if (institution != null)
            {
                institution.UpdatedBy = LoggedInUser.EmailAddress;
                var result = await _institution.Approve(institution);
                return Json(new JsonFeedback { Message = result > 0 ? SystemMessages.Message.UpdateSuccessful : SystemMessages.Message.ApprovalNotSuccessfull, Success = true });
            }
            return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            return Json(new JsonFeedback { Message = SystemMessages.Message.ErrorMessage, Success = false });
        }
    }
    
    /// <summary>
    /// Compares and carries only Conditions: the original and proposed JSON each hold just
    /// InstitutionId and Conditions. An unchanged value, including both being null, returns success
    /// without creating a request.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> UpdateConditions(string input)
    {
        try
        {
            var proposedInstitution = JsonConvert.DeserializeObject<InstitutionDto>(input);
            if (proposedInstitution != null)
            {
                // Get original institution data
                var institution = await _institution.GetById(proposedInstitution.InstitutionId);
                if (institution == null)
                {
                    return Json(new JsonFeedback { Message = "Institution not found", Success = false });
                }
                
                // Check if conditions have actually changed
                if (institution.Conditions == proposedInstitution.Conditions)
                {
                    return Json(new JsonFeedback { Message = "No changes detected in conditions", Success = true });
                }
                
                // Create change request instead of direct update
                var changeRequest = new ChangeRequest
                {
                    EntityType = "Institution",
                    EntityId = proposedInstitution.InstitutionId,
                    ChangeType = "UpdateConditions",
                    ChangeDescription = $"Update institution conditions",
                    OriginalData = JsonConvert.SerializeObject(new { InstitutionId = institution.InstitutionId, Conditions = institution.Conditions }),
                    ProposedData = JsonConvert.SerializeObject(new { InstitutionId = proposedInstitution.InstitutionId, Conditions = proposedInstitution.Conditions }),
                    SubmittedBy = LoggedInUser.EmailAddress,
                    CreatedBy = LoggedInUser.EmailAddress
                };
                
                // Check if user has direct update permission (SG or DSG)
                if (LoggedInUser.RoleId == _config.Security.Role.DeputySecretaryGeneral || 
                    LoggedInUser.RoleId == _config.Security.Role.SecretaryGeneral)
                {
                    // Direct update for authorized users
                    var changeRequestId = await _changeRequest.Save(changeRequest);
                    // For the deputy secretary-general and secretary-general roles, the request is
                    // saved and its returned id stored on the object. It is then marked Approved
                    // with the user as reviewer, and finally applied, so these calls keep this
                    // order.
                    changeRequest.ChangeRequestId = changeRequestId;
                    changeRequest.Status = "Approved";
                    changeRequest.ReviewedBy = LoggedInUser.EmailAddress;
                    await _changeRequest.UpdateStatus(changeRequest);
                    
                    // Apply the changes immediately
                    var result = await _changeRequest.ApplyChanges(changeRequestId);
                    
                    // Only a successful apply writes an audit entry. "\n" characters are removed
                    // from the audited conditions, and a null Conditions stays null through the
                    // conditional call.
                    if (result)
                    {
                        // Log the audit
                        await _audit.CreateAuditLog("InstitutionConditions", proposedInstitution.InstitutionId.ToString(), 
                            new { Conditions = proposedInstitution.Conditions?.Replace("\n", "") }, "EDIT", LoggedInUser.EmailAddress);
                            
                        return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateSuccessful, Success = true });
                    }
                    
                    // When ApplyChanges returns false, the request stays saved and marked
                    // Approved.
                    return Json(new JsonFeedback { Message = SystemMessages.Message.InstitutionConditionsUpdateFailed, Success = false });
                }
                else
                {
                    // Submit for approval
                    var requestId = await _changeRequest.Save(changeRequest);
                    
                    // Other roles only save the request; a positive id counts as submitted and the
                    // institution is not changed here.
                    if (requestId > 0)
                    {
                        return Json(new JsonFeedback { Message = "Conditions update request submitted for approval", Success = true });
                    }
                    
                    return Json(new JsonFeedback { Message = "Failed to submit conditions update request", Success = false });
                }
            }
            return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            return Json(new JsonFeedback { Message = SystemMessages.Message.ErrorMessage, Success = false });
        }
    }

    /// <summary>
    /// Builds a readable audit snapshot by replacing lookup ids with names, loading each by id in
    /// turn, then records it with the given action and the current user. An optional id that is
    /// null gives an empty string. A missing status, type or subtype record gives null through the
    /// conditional access.
    /// </summary>
    private async Task auditInstitution(string primaryKey, string action, InstitutionDto institution)
    {
        _logger.LogInformation("Auditing institution");

        string institutionName = institution.InstitutionName;
        string registrationNumber = institution.RegistrationNumber;
        string institutionCode = institution.InstitutionCode;
        DateTime? registrationDate = institution.RegistrationDate;
        bool active = institution.Active;
        // The status name is looked up only when StatusId has a value, which keeps GetById from
        // being called with no id.
        string statusName = institution.StatusId.HasValue ? 
            (await _registrationStatus.GetById(institution.StatusId.Value))?.StatusName : string.Empty;
        var institutionType = await _institutionType.GetById(institution.InstitutionTypeId);
        string institutionTypeName = institutionType?.InstitutionTypeName;
        string institutionSubTypeName = institution.InstitutionSubTypeId.HasValue ?
            (await _institutionSubType.GetById(institution.InstitutionSubTypeId.Value))?.InstitutionSubTypeName : string.Empty;
        var designationType = await _designationType.GetById(institution.DesignationTypeId);
        string designationTypeName = designationType.DesignationTypeName;
        string natureOfInstitutionName = institution.InstitutionNatureId.HasValue ?
            (await _institutionNature.GetById(institution.InstitutionNatureId.Value)).NatureOfInstitution : string.Empty;
        string institutionClassName = institution.InstitutionClassId.HasValue ?
            (await _instclass.GetById(institution.InstitutionClassId.Value)).InstitutionClassName : string.Empty;
        var council = await _council.GetById(institution.CouncilId);
        string councilName = council.CouncilName;

        var auditDetails = new
        {
            InstitutionName = institutionName,
            RegistrationNumber = registrationNumber,
            InstitutionCode = institutionCode,
            RegistrationDate = registrationDate,
            Active = active,
            StatusName = statusName,
            InstitutionTypeName = institutionTypeName,
            InstitutionSubTypeName = institutionSubTypeName,
            DesignationTypeName = designationTypeName,
            NatureOfInstitutionName = natureOfInstitutionName,
            InstitutionClassName = institutionClassName,
            CouncilName = councilName
        };

        // Concatenating the anonymous object uses its generated ToString, which lists each
        // property name and value.
        _logger.LogInformation("Saving audit for institution " + auditDetails);

        // The entity name "Institution" and the caller's action string, such as "CREATE" from Add,
        // label the entry.
        await _audit.CreateAuditLog("Institution", primaryKey, auditDetails, action, LoggedInUser.EmailAddress);
    }
    /// <summary>
    /// Not cached: every access calls GetUser again with the current HttpContext, so a method that
    /// reads it several times does several lookups.
    /// </summary>
    private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
	/// <summary>
	/// Returns the _Practitioners partial for one institution. The model holds a stub Institution
	/// carrying only the id, plus the practitioner list. Any error gives a bare 500 status.
	/// </summary>
	[HttpGet]
	public async Task<IActionResult> GetPractitioners(int institutionId)
	{
		try
		{
			var practitioners = await _practitioner.GetAllByInstitutionId(institutionId);
			return PartialView("_Practitioners", new InstitutionEditModel
			{
				Institution = new Institution { InstitutionId = institutionId },
				Practitioners = practitioners
			});
		}
		catch (Exception ex)
		{
			_logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
			return StatusCode(500);
		}
	}
    /// <summary>
    /// Loads all practitioners of the institution and keeps only those marked PrimaryContact,
    /// filtering in memory, for the in-charge table partial. Any error gives a bare 500.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetPractitionersInCharge(int institutionId)
    {
        try
        {
            var result = await _practitioner.GetAllByInstitutionId(institutionId);
            var practitionerInCharge = result.Where(p => p.PrimaryContact).ToList();

            return PartialView("_PractitionersInChargeTable", new InstitutionEditModel
            {
                Institution = new Institution { InstitutionId = institutionId },
                Practitioners = practitionerInCharge
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionController");
            return StatusCode(500);
        }
    }
}
