/*
 * Serves the review pages under "sg/change-request", where a session whose role matches the
 * configured Secretary General role reviews submitted change requests and deletion requests. Every
 * action first calls CheckSecretaryGeneralPermission and returns its redirect when the check
 * fails. After that, the reviewer's identity comes from LoggedInUser, which is read from the
 * current HttpContext on each use. The listing actions turn stored requests into
 * ChangeRequestViewModel rows with a resolved display name. Details decodes each request's stored
 * original and proposed data into a field-by-field difference table, using CompareAndAddDifference
 * and CompareAndAddDifferenceWithName, and the second of these turns lookup ids into names through
 * the Get...NameById helpers. The approve and reject actions save the new status first and only
 * then apply, delete or audit, and they report the outcome through the TempData keys "Message" and
 * "MessageType" before redirecting.
 */
using System.Security.Claims;
using AutoMapper;
using TALTETRA;
using ALVINEX.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace ALVINEX.Controllers.SG;

/// <summary>
/// The attribute only requires an authenticated user for every route here. The role restriction is
/// not expressed by attributes; it comes from the CheckSecretaryGeneralPermission call at the start
/// of each action. All action routes are relative to the "sg/change-request" prefix, so Details,
/// for example, answers "sg/change-request/details/{id}" and PendingRequests answers the bare
/// prefix.
/// </summary>
[Authorize]
[Route("sg/change-request")]
public class ChangeRequestReviewController : Controller
{
    /// <summary>
    /// Session lookup used only through LoggedInUser, which hands it the current HttpContext and
    /// gets back the signed-in user, whose RoleId and EmailAddress are the only members read here.
    /// </summary>
    private readonly TALTETRA.Security.ILoginSessionBL _user;
    /// <summary>
    /// Practitioner reads and deletes: names for list rows, live records on the deletion page, and
    /// the actual delete when a practitioner deletion is approved.
    /// </summary>
    private readonly IPractitionerBL _practitioner;
    private readonly IPersonAddressBL _personAddress;
    /// <summary>
    /// Person email, phone and address services are read only on the deletion details page, keyed
    /// by the practitioner's PersonId.
    /// </summary>
    private readonly IPersonEmailBL _personEmail;
    private readonly IPersonPhoneBL _personPhone;
    /// <summary>
    /// Returns the institution links of a person; DeletionDetails queries it with the
    /// practitioner's PersonId to show what a deletion would touch.
    /// </summary>
    private readonly IPractitionerInstitutionBL _practInst;
    /// <summary>
    /// Institution reads by int id for row names and the deletion page, plus the institution delete
    /// when such a deletion is approved.
    /// </summary>
    private readonly IInstitutionBL _institution;
    private readonly IInstitutionEmailBL _instEmail;
    private readonly IInstitutionPhoneBL _instPhone;
    private readonly IInstitutionAddressBL _instAddress;
    /// <summary>
    /// Lists an institution's units for the deletion page and performs the soft delete of a unit
    /// through UpdateStatus.
    /// </summary>
    private readonly IInstitutionUnitBL _instUnit;
    /// <summary>
    /// Central store for change requests. Listing by status, reading one by id, saving a new status
    /// and applying approved changes all go through it.
    /// </summary>
    private readonly IChangeRequestBL _changeRequest;
    /// <summary>
    /// Receives one audit entry per successful review outcome, tagged "APPROVE", "REJECT",
    /// "APPROVE_DELETE" or "REJECT_DELETE".
    /// </summary>
    private readonly IAuditLogBL _audit;
    private readonly AutoMapper.IMapper _mapper;
    private readonly ILogger<ChangeRequestReviewController> _logger;
    /// <summary>
    /// Used only by LoggedInUser to reach the HttpContext of the request being served.
    /// </summary>
    private readonly IHttpContextAccessor _httpContext;
    /// <summary>
    /// This field and the lookup fields after it back the Get...NameById helpers, which turn ids
    /// found in the original and proposed data into readable names for the difference table.
    /// </summary>
    private readonly TALTETRA.ITitleBL _title;
    private readonly TALTETRA.IGenderBL _gender;
    private readonly TALTETRA.IProfessionBL _profession;
    private readonly TALTETRA.ICityBL _city;
    private readonly TALTETRA.IRegistrationStatusBL _status;
    private readonly TALTETRA.IPractitionerStatusBL _practitionerStatus;
    private readonly TALTETRA.IUnitSubTypeBL _unitSubType;
    private readonly TALTETRA.IInstitutionTypeBL _institutionType;
    private readonly TALTETRA.IInstitutionSubTypeBL _institutionSubType;
    private readonly TALTETRA.IDesignationTypeBL _designationType;
    private readonly TALTETRA.IInstitutionNatureBL _institutionNature;
    /// <summary>
    /// Supplies the role id that CheckSecretaryGeneralPermission compares with the session's
    /// RoleId.
    /// </summary>
    private readonly TALTETRA.Config.IAppConfig _config;

    /// <summary>
    /// Every dependency comes from dependency injection and is stored as given, without checks. The
    /// controller keeps no other state, so each request works only with these services and the
    /// current HttpContext.
    /// </summary>
    public ChangeRequestReviewController(
        TALTETRA.Security.ILoginSessionBL user,
        IPractitionerBL practitioner,
        IPersonAddressBL personAddress,
        IPersonEmailBL personEmail,
        IPersonPhoneBL personPhone,
        IPractitionerInstitutionBL practInst,
        IInstitutionBL institution,
        IInstitutionEmailBL instEmail,
        IInstitutionPhoneBL instPhone,
        IInstitutionAddressBL instAddress,
        IInstitutionUnitBL instUnit,
        IChangeRequestBL changeRequest,
        IAuditLogBL audit,
        AutoMapper.IMapper mapper,
        ILogger<ChangeRequestReviewController> logger,
        IHttpContextAccessor httpContext,
        TALTETRA.ITitleBL title,
        TALTETRA.IGenderBL gender,
        TALTETRA.IProfessionBL profession,
        TALTETRA.ICityBL city,
        TALTETRA.IRegistrationStatusBL status,
        TALTETRA.IPractitionerStatusBL practitionerStatus,
        TALTETRA.IUnitSubTypeBL unitSubType,
        TALTETRA.IInstitutionTypeBL institutionType,
        TALTETRA.IInstitutionSubTypeBL institutionSubType,
        TALTETRA.IDesignationTypeBL designationType,
        TALTETRA.IInstitutionNatureBL institutionNature,
        TALTETRA.Config.IAppConfig config)
    {
        _user = user;
        _practitioner = practitioner;
        _personAddress = personAddress;
        _personEmail = personEmail;
        _personPhone = personPhone;
        _practInst = practInst;
        _institution = institution;
        _instEmail = instEmail;
        _instPhone = instPhone;
        _instAddress = instAddress;
        _instUnit = instUnit;
        _changeRequest = changeRequest;
        _audit = audit;
        _mapper = mapper;
        _logger = logger;
        _httpContext = httpContext;
        _title = title;
        _gender = gender;
        _profession = profession;
        _city = city;
        _status = status;
        _practitionerStatus = practitionerStatus;
        _unitSubType = unitSubType;
        _institutionType = institutionType;
        _institutionSubType = institutionSubType;
        _designationType = designationType;
        _institutionNature = institutionNature;
        _config = config;
    }

    /// <summary>
    /// Renders the full page of pending requests that are not deletions. No start or end date is
    /// passed, so BuildViewModel uses its default window of five years back to the end of the
    /// current year. Unlike most actions here, this one has no try/catch, so an exception from a
    /// lookup reaches the framework's error handling instead of producing a TempData message.
    /// </summary>
    [HttpGet("")]
    public async Task<IActionResult> PendingRequests()
    {
        // SG permission check
        var permissionCheck = CheckSecretaryGeneralPermission();
        // A non-null result is the dashboard redirect prepared by the check. It is returned
        // unchanged, so no data is read for a session without the required role.
        if (permissionCheck != null) return permissionCheck;

        var viewModel = await BuildViewModel();
        return View("~/Views/SG/ChangeRequest/PendingRequests.cshtml", viewModel);
    }

    /// <summary>
    /// Returns only the table partial, built from the same BuildViewModel rows as the full page.
    /// The three values are bound from the query string. Any value that is missing or cannot be
    /// bound arrives as null and falls back to BuildViewModel's defaults, so a call with no
    /// arguments yields exactly the rows of PendingRequests.
    /// </summary>
    [HttpGet("filter")]
    public async Task<IActionResult> Filter(string? search, DateTime? startDate, DateTime? endDate)
    {
        // SG permission check
        var permissionCheck = CheckSecretaryGeneralPermission();
        if (permissionCheck != null) return permissionCheck;

        // The search text is passed on untouched: this controller does no trimming and no case
        // change. The two dates keep their time of day until BuildViewModel cuts them back to
        // whole days.
        var viewModel = await BuildViewModel(search, startDate, endDate);
        return PartialView("~/Views/SG/ChangeRequest/_PendingRequestsTable.cshtml", viewModel);
    }

    /// <summary>
    /// Builds the pending-request rows used by both the full page and the filtered partial, with a
    /// display name resolved for each request by its entity type. Entity types not listed in the
    /// switch keep an empty name.
    /// </summary>
    private async Task<List<ChangeRequestViewModel>> BuildViewModel(string? search = null, DateTime? startDate = null, DateTime? endDate = null)
    {
        // DateTime.Today is the server's local date at midnight, and both default bounds derive
        // from it. The default end, 23:59:59.999 on the last day of the year, stops 9,999 ticks
        // before the last tick of that day, whereas an end date that is given runs to that last
        // tick itself.
        var today = DateTime.Today;
        // Without a start date the window opens five years back from today, taken at midnight so
        // the whole first day counts.
        var start = (startDate ?? today.AddYears(-5)).Date;
        // A given end date is pushed to its last tick, so 2024-03-10 becomes 2024-03-10
        // 23:59:59.9999999 and requests from that whole day are kept. Without one, the window runs
        // to the last millisecond of the current calendar year.
        var end = endDate.HasValue
            ? endDate.Value.Date.AddDays(1).AddTicks(-1)
            : new DateTime(today.Year, 12, 31, 23, 59, 59, 999);

        // Only "Pending" requests are read. The search text and date range are passed to the data
        // layer unchanged.
        var pendingRequests = await _changeRequest.GetByStatusFiltered("Pending", search, start, end);
        // Holds one row per kept request, in the order the data layer returned them; no sorting
        // happens here.
        var result = new List<ChangeRequestViewModel>();

        // Filter out deletion requests from Pending Requests - they should only appear in Pending Deletions
        var filteredRequests = pendingRequests.Where(x => x.ChangeType != "Delete").ToList();

        // Each lookup is awaited before the next starts, so a list of 50 requests makes up to 50
        // sequential reads before the page or partial renders.
        foreach (var request in filteredRequests)
        {
            // Stays empty for entity types that have no case below, such as
            // "PractitionerInstitution", so those rows show a blank name.
            string entityName = "";
            // Only email change rows are flagged read-only, so the view can treat them differently
            // from editable requests.
            bool isReadOnly = false;

            switch (request.EntityType)
            {
                // Here EntityId holds a practitioner id. The label is the first name, a space and
                // the last name, so a middle name is never shown in the list.
                case "Practitioner":
                    var practitioner = await _practitioner.GetPractitioner(request.EntityId);
                    entityName = $"{practitioner.FirstName} {practitioner.LastName}";
                    break;
                case "Institution":
                    // EntityId is cast to int for institution lookups, while practitioner lookups
                    // take it as it is.
                    var institution = await _institution.GetById((int)request.EntityId);
                    entityName = institution.InstitutionName;
                    break;
                // For this entity type EntityId is an institution id rather than a practitioner
                // id, because it is resolved through the institution lookup, and the label names
                // the institution.
                case "PractitionersInCharge":
                    var institutionForPractitioners = await _institution.GetById((int)request.EntityId);
                    entityName = $"Practitioners in Charge for {institutionForPractitioners.InstitutionName}";
                    break;
                // EntityId again refers to the institution that owns the unit. Every unit request
                // for one institution therefore gets the same label, "Unit for " followed by that
                // institution's name, with nothing to tell the units apart.
                case "InstitutionUnit":
                    var institutionForUnit = await _institution.GetById((int)request.EntityId);
                    entityName = $"Unit for {institutionForUnit.InstitutionName}";
                    break;
                // When no practitioner is found, the label falls back to the id, so EntityId 42
                // gives the row "Email Change for Practitioner #42".
                case "PractitionerEmail":
                    var practitionerForEmail = await _practitioner.GetPractitioner(request.EntityId);
                    entityName = practitionerForEmail != null ? $"Email Change for {practitionerForEmail.FirstName} {practitionerForEmail.LastName}" : $"Email Change for Practitioner #{request.EntityId}";
                    isReadOnly = true;
                    break;
            }

            // Only submission-side fields are copied. ReviewDate, ReviewedBy, ReviewComments and
            // ChangeType are left unset on these rows, unlike the history rows, and IsReadOnly
            // carries the flag chosen in the switch.
            result.Add(new ChangeRequestViewModel
            {
                ChangeRequestId = request.ChangeRequestId,
                EntityType = request.EntityType,
                EntityId = request.EntityId,
                EntityName = entityName,
                ChangeDescription = request.ChangeDescription,
                SubmissionDate = request.SubmissionDate,
                SubmittedBy = request.SubmittedBy,
                Status = request.Status,
                IsReadOnly = isReadOnly
            });
        }

        return result;
    }

    /// <summary>
    /// Shows one request with its difference table. The decoding that runs depends first on
    /// EntityType and then on ChangeType. The id arrives as route text and is parsed inside the
    /// try, so a non-numeric id such as "abc" throws FormatException and ends in the generic error
    /// redirect.
    /// </summary>
    [HttpGet("details/{id}")]
    public async Task<IActionResult> Details(string id)
    {
        // The try covers the permission check, the load and all decoding. Any exception thrown
        // while reading or decoding stored data is logged and turned into the generic error
        // message, with a redirect back to PendingRequests instead of a partly built page.
        try
        {
            // SG permission check
            var permissionCheck = CheckSecretaryGeneralPermission();
            if (permissionCheck != null) return permissionCheck;

            // long.Parse with its default style accepts a leading sign and surrounding spaces but
            // no decimal point, so " 12" parses and "12.0" throws.
            var changeRequestId = long.Parse(id);
            var changeRequest = await _changeRequest.GetById(changeRequestId);
            
            // A request object whose ChangeRequestId is 0 is treated the same as null. Both show
            // "Change request not found." and go back to the pending list.
            if (changeRequest == null || changeRequest.ChangeRequestId == 0)
            {
                TempData["Message"] = "Change request not found.";
                TempData["MessageType"] = "error";
                return RedirectToAction("PendingRequests");
            }

            // Build view model with entity name
            var viewModel = new ChangeRequestDetailsViewModel
            {
                ChangeRequest = changeRequest,
                Differences = new Dictionary<string, ChangeDifference>()
            };

            // For PractitionerInstitution and PractitionersInCharge, use shared helper
            if (changeRequest.EntityType == "PractitionerInstitution" || changeRequest.EntityType == "PractitionersInCharge")
            {
                // The shared helper fills in the differences for practitioner-institution links
                // and practitioners-in-charge. These entity types then drop through the switch
                // below, because it has no case for them.
                await PractitionerInstitutionChangeRequests.HandlePractitionerInstitutionChangeDetails(
                    viewModel, changeRequest, _practitioner, _institution);
            }

            // Email change requests on the "PractitionerEmail" entity are always shown read-only
            // and are handled apart from the per-entity switch.
            if (changeRequest.EntityType == "PractitionerEmail")
            {
                // The flag is set before any lookup or parsing, so the page is marked read-only
                // whatever happens in the rest of this branch.
                viewModel.IsReadOnly = true;
                // For this entity type EntityId is the practitioner id, the same as in the pending
                // list.
                var practitioner = await _practitioner.GetPractitioner(changeRequest.EntityId);
                if (practitioner != null)
                {
                    viewModel.EntityName = $"{practitioner.FirstName} {practitioner.LastName}";
                }
                else
                {
                    // With EntityId 42 and no practitioner found, the name becomes "Practitioner
                    // #42".
                    viewModel.EntityName = $"Practitioner #{changeRequest.EntityId}";
                }
                
                // Parse the JSON data directly for email change requests
                if (changeRequest.ChangeType == "UpdateEmail")
                {
                    // For UpdateEmail, use GetProposedData<T> to handle corrupted JSON automatically
                    var proposedData = changeRequest.GetProposedData<Dictionary<string, System.Text.Json.JsonElement>>();
                    // When no dictionary comes back, neither ProposedData nor any difference is
                    // set, and the page shows only the entity name.
                    if (proposedData != null)
                    {
                        // Keys are matched case-sensitively, so a stored "emailAddress" is not
                        // found; the value becomes empty and later shows as "(None)". GetString
                        // and GetBoolean throw when the stored element has another JSON kind, for
                        // example IsPrimary stored as the string "true", and the outer catch then
                        // sends the user back to the list.
                        var emailAddress = proposedData.TryGetValue("EmailAddress", out var emailProp) ? emailProp.GetString() : string.Empty;
                        var isPrimary = proposedData.TryGetValue("IsPrimary", out var isPrimaryProp) ? isPrimaryProp.GetBoolean() : false;
                        
                        // On this path ProposedData holds an anonymous object rather than an input
                        // DTO, so the view receives only these two properties.
                        viewModel.ProposedData = new { EmailAddress = emailAddress, IsPrimary = isPrimary };
                        
                        // Get original data from ChangeRequest
                        var originalEmail = changeRequest.GetOriginalData<ContactEmail>();
                        // Without readable original data, the proposed values stay on the model
                        // but no difference rows are added.
                        if (originalEmail != null)
                        {
                            viewModel.OriginalData = originalEmail;
                            // Compare with original data using the Original column from ChangeRequest
                            CompareAndAddDifference(viewModel.Differences, "EmailAddress", "Email Address", originalEmail.EmailAddress, emailAddress);
                            // The flags are compared as their ToString text, "True" or "False". An
                            // original true and a proposed false give a row from "True" to
                            // "False", while equal flags give no row.
                            CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", originalEmail.IsPrimary.ToString(), isPrimary.ToString());
                        }
                    }
                }
                else
                {
                    // Any other change type on this entity only gets a fallback name. No
                    // differences are built, and this overwrites the name set above.
                    viewModel.EntityName = $"Email change for Practitioner #{changeRequest.EntityId}";
                }
            }
            else
            {
                // For other entity types, parse JSON data; a person's address add or update is
                // shown by the institution's address cases, which read only the address fields
                switch (changeRequest.ChangeType is "AddAddress" or "UpdateAddress" ? "Institution" : changeRequest.EntityType)
                {
                    // Reached only for practitioner requests whose change type is not an address
                    // add or update, since the switch value sends those to the institution case.
                    case "Practitioner":
                        // Handle all Practitioner types: UpdateEmail, DeleteEmail, AddPhone, UpdatePhone, DeletePhone, Update
                        switch (changeRequest.ChangeType)
                        {
                            // AddEmail and UpdateEmail share one body that reads the proposed side
                            // as an email input DTO. The ChangeType check inside decides whether
                            // an original is read and compared.
                            case "AddEmail":
                            case "UpdateEmail":
                                // Email add/update - create a contact object for display
                                var emailDto = changeRequest.GetProposedData<TALTETRA.Dto.ContactEmailInputDto>();
                                // If the proposed data cannot be read, this case adds nothing and
                                // leaves both ProposedData and OriginalData unset.
                                if (emailDto != null)
                                {
                                    viewModel.ProposedData = emailDto;
                                    
                                    // On an update, the differences come only from the original
                                    // snapshot stored on the request, not from a fresh read of the
                                    // practitioner's current emails.
                                    if (changeRequest.ChangeType == "UpdateEmail")
                                    {
                                        // Get original data from ChangeRequest
                                        var originalEmail = changeRequest.GetOriginalData<ContactEmail>();
                                        if (originalEmail != null)
                                        {
                                            viewModel.OriginalData = originalEmail;
                                            // Compare with original data using the Original column from ChangeRequest
                                            CompareAndAddDifference(viewModel.Differences, "EmailAddress", "Email Address", originalEmail.EmailAddress, emailDto.EmailAddress);
                                            CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", originalEmail.IsPrimary.ToString(), emailDto.IsPrimary.ToString());
                                        }
                                    }
                                    else // AddEmail
                                    {
                                        // For AddEmail, there's no original data, so show proposed data only
                                        CompareAndAddDifference(viewModel.Differences, "EmailAddress", "Email Address", "", emailDto.EmailAddress);
                                        // On an add the IsPrimary row always appears, because
                                        // "(None)" never equals "True" or "False". The email row
                                        // appears unless the proposed address is empty.
                                        CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", "", emailDto.IsPrimary.ToString());
                                    }
                                }
                                break;
                            // A delete has no proposed side, so ProposedData stays null and the
                            // new value in each row is the marker text.
                            case "DeleteEmail":
                                // Email delete - only pull the original object from ChangeRequest database
                                var originalEmailForDelete = changeRequest.GetOriginalData<ContactEmail>();
                                
                                if (originalEmailForDelete != null)
                                {
                                    viewModel.OriginalData = originalEmailForDelete;
                                    // Compare with original data using the Original column from ChangeRequest
                                    CompareAndAddDifference(viewModel.Differences, "EmailAddress", "Email Address", originalEmailForDelete.EmailAddress, "Will be deleted");
                                    // The marker skips the equality test, so both rows are added
                                    // even when the stored address is empty; an empty address
                                    // shows as "(None)" against "Will be deleted".
                                    CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", originalEmailForDelete.IsPrimary.ToString(), "Will be deleted");
                                }
                                break;
                            // Phone changes follow the same pattern as email changes, with Number
                            // in place of EmailAddress and the proposed side read as a phone input
                            // DTO.
                            case "AddPhone":
                            case "UpdatePhone":
                                // Phone add/update - create a contact object for display
                                var phoneDto = changeRequest.GetProposedData<TALTETRA.Dto.ContactPhoneInputDto>();
                                if (phoneDto != null)
                                {
                                    viewModel.ProposedData = phoneDto;
                                    if (changeRequest.ChangeType == "UpdatePhone")
                                    {
                                        var originalPhone = changeRequest.GetOriginalData<ContactPhone>();
                                        if (originalPhone != null)
                                        {
                                            viewModel.OriginalData = originalPhone;
                                            // Numbers are compared as plain text, so "012 345" and
                                            // "012345" count as different and produce a row even
                                            // though they hold the same digits.
                                            CompareAndAddDifference(viewModel.Differences, "Number", "Phone Number", originalPhone.Number, phoneDto.Number);
                                            CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", originalPhone.IsPrimary.ToString(), phoneDto.IsPrimary.ToString());
                                        }
                                    }
                                    else // AddPhone
                                    {
                                        // As with emails, the IsPrimary row always appears on an
                                        // add, while the number row appears only when a number was
                                        // proposed.
                                        CompareAndAddDifference(viewModel.Differences, "Number", "Phone Number", "", phoneDto.Number);
                                        CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", "", phoneDto.IsPrimary.ToString());
                                    }
                                }
                                break;
                            case "DeletePhone":
                                // Only the original snapshot is read, because a phone deletion has
                                // no proposed data.
                                var originalPhoneForDelete = changeRequest.GetOriginalData<ContactPhone>();
                                
                                if (originalPhoneForDelete != null)
                                {
                                    viewModel.OriginalData = originalPhoneForDelete;
                                    // Compare with original data using the Original column from ChangeRequest
                                    CompareAndAddDifference(viewModel.Differences, "Number", "Phone Number", originalPhoneForDelete.Number, "Will be deleted");
                                    CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", originalPhoneForDelete.IsPrimary.ToString(), "Will be deleted");
                                }
                                break;
                            // Every practitioner change type not named above, including a plain
                            // field update, is decoded as a full Practitioner record on both
                            // sides.
                            default:
                                // Regular Practitioner update
                                var originalData = changeRequest.GetOriginalData<Practitioner>();
                                // Both sides use the same Practitioner type, so each field below
                                // is compared like for like.
                                var proposedData = changeRequest.GetProposedData<Practitioner>();
                                viewModel.OriginalData = originalData;
                                viewModel.ProposedData = proposedData;

                                // Text fields are compared exactly: "Smith" against "smith" gives
                                // a row, while null against "" gives none, because both become
                                // "(None)".
                                CompareAndAddDifference(viewModel.Differences, "FirstName", "First Name", originalData.FirstName, proposedData.FirstName);
                                CompareAndAddDifference(viewModel.Differences, "MiddleName", "Middle Name", originalData.MiddleName, proposedData.MiddleName);
                                CompareAndAddDifference(viewModel.Differences, "LastName", "Last Name", originalData.LastName, proposedData.LastName);
                                CompareAndAddDifference(viewModel.Differences, "PracticeNumber", "Practice Number", originalData.PracticeNumber, proposedData.PracticeNumber);
                                // Dates are formatted as yyyy-MM-dd so that differences in time of
                                // day do not show as changes. A null date shows as "(None)".
                                CompareAndAddDifference(viewModel.Differences, "PracticeStartDate", "Practice Start Date", originalData.PracticeStartDate?.ToString("yyyy-MM-dd"), proposedData.PracticeStartDate?.ToString("yyyy-MM-dd"));
                                CompareAndAddDifference(viewModel.Differences, "DateOfBirth", "Date of Birth", originalData.DateOfBirth?.ToString("yyyy-MM-dd"), proposedData.DateOfBirth?.ToString("yyyy-MM-dd"));
                                
                                // Handle lookup IDs with name lookup
                                await CompareAndAddDifferenceWithName(viewModel.Differences, "TitleId", "Title", originalData.TitleId.ToString(), proposedData.TitleId.ToString(), GetTitleNameById);
                                // The raw id strings are compared first, and both ids are resolved
                                // to names only when they differ, so an unchanged title or gender
                                // costs no lookup.
                                await CompareAndAddDifferenceWithName(viewModel.Differences, "GenderId", "Gender", originalData.GenderId.ToString(), proposedData.GenderId.ToString(), GetGenderNameById);
                                await CompareAndAddDifferenceWithName(viewModel.Differences, "ProfessionId", "Profession", originalData.ProfessionId.ToString(), proposedData.ProfessionId.ToString(), GetProfessionNameById);
                                // Practitioner status names come from the practitioner status
                                // service, which is a different service from the registration
                                // status one used for institution updates below.
                                await CompareAndAddDifferenceWithName(viewModel.Differences, "StatusId", "Status", originalData.StatusId.ToString(), proposedData.StatusId.ToString(), GetPractitionerStatusNameById);
                                break;
                        }
                        // Ends the outer Practitioner case once the inner switch has run.
                        break;
                        
                    // Besides institution requests, every address add or update arrives here
                    // through the remapped switch value, whatever its entity type.
                    case "Institution":
                        // Handle all Institution types: AddUnit, UpdateUnit, DeleteUnit, AddAddress, UpdateAddress, DeleteAddress, AddEmail, UpdateEmail, DeleteEmail, AddPhone, UpdatePhone, DeletePhone, Update
                        switch (changeRequest.ChangeType)
                        {
                            // A whole-record institution update, read as InstitutionDto on both
                            // sides.
                            case "Update":
                                var originalData = changeRequest.GetOriginalData<TALTETRA.Dto.InstitutionDto>();
                                var proposedData = changeRequest.GetProposedData<TALTETRA.Dto.InstitutionDto>();
                                // If either side fails to parse, no differences are added and the
                                // view gets no data for this request.
                                if (originalData != null && proposedData != null)
                                {
                                    viewModel.OriginalData = originalData;
                                    viewModel.ProposedData = proposedData;
                                    // The name and registration number are compared as exact text,
                                    // including case and spacing.
                                    CompareAndAddDifference(viewModel.Differences, "InstitutionName", "Institution Name", originalData.InstitutionName, proposedData.InstitutionName);
                                    CompareAndAddDifference(viewModel.Differences, "RegistrationNumber", "Registration Number", originalData.RegistrationNumber, proposedData.RegistrationNumber);
                                    // Registration dates are compared by day only, and a missing
                                    // date shows as "(None)".
                                    CompareAndAddDifference(viewModel.Differences, "RegistrationDate", "Registration Date", originalData.RegistrationDate?.ToString("yyyy-MM-dd"), proposedData.RegistrationDate?.ToString("yyyy-MM-dd"));
                                    
                                    // Handle lookup IDs with name lookup
                                    await CompareAndAddDifferenceWithName(viewModel.Differences, "InstitutionTypeId", "Institution Type", originalData.InstitutionTypeId.ToString(), proposedData.InstitutionTypeId.ToString(), GetInstitutionTypeNameById);
                                    // The nullable ids go through ?.ToString(), so a null id
                                    // becomes "(None)" and is never looked up. A change from null
                                    // to 4 shows "(None)" against the name of sub-type 4.
                                    await CompareAndAddDifferenceWithName(viewModel.Differences, "InstitutionSubTypeId", "Institution Sub-Type", originalData.InstitutionSubTypeId?.ToString(), proposedData.InstitutionSubTypeId?.ToString(), GetInstitutionSubTypeNameById);
                                    await CompareAndAddDifferenceWithName(viewModel.Differences, "DesignationTypeId", "Designation Type", originalData.DesignationTypeId.ToString(), proposedData.DesignationTypeId.ToString(), GetDesignationTypeNameById);
                                    await CompareAndAddDifferenceWithName(viewModel.Differences, "InstitutionNatureId", "Institution Nature", originalData.InstitutionNatureId?.ToString(), proposedData.InstitutionNatureId?.ToString(), GetInstitutionNatureNameById);
                                    // StatusId here resolves through the registration status
                                    // service, not the practitioner status one.
                                    await CompareAndAddDifferenceWithName(viewModel.Differences, "StatusId", "Status", originalData.StatusId?.ToString(), proposedData.StatusId?.ToString(), GetStatusNameById);
                                }
                                break;
                                
                            // Conditions do not use GetOriginalData or GetProposedData. They read
                            // the raw JSON strings straight into dictionaries, and only the
                            // "InstitutionId" and "Conditions" keys are used.
                            case "UpdateConditions":
                                // Conditions are stored as MultiSelectList enum index numbers (0, 1, 2, etc.)
                                // Each condition is represented by its enum index value in the database
                                // Simple comparison works because we're comparing enum index values directly
                                try
                                {
                                    // A null string or malformed JSON throws here. The local catch
                                    // below turns that into a single error row, so the page still
                                    // renders instead of falling into the outer catch.
                                    var originalConditionsJson = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, System.Text.Json.JsonElement>>(changeRequest.OriginalData);
                                    var proposedConditionsJson = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, System.Text.Json.JsonElement>>(changeRequest.ProposedData);
                                    
                                    // The JSON text "null" deserialises to a null dictionary, and
                                    // in that case nothing is set and no row is added.
                                    if (originalConditionsJson != null && proposedConditionsJson != null)
                                    {
                                        viewModel.OriginalData = originalConditionsJson;
                                        viewModel.ProposedData = proposedConditionsJson;
                                        
                                        // Get institution details for display
                                        if (proposedConditionsJson.TryGetValue("InstitutionId", out var institutionIdElement))
                                        {
                                            // GetInt32 throws when InstitutionId is not a whole
                                            // number that fits an int. The local catch then adds
                                            // the error row, and no conditions row is built.
                                            var institutionId = institutionIdElement.GetInt32();
                                            var institution = await _institution.GetById(institutionId);
                                            if (institution != null)
                                            {
                                                // This is the only Institution case that sets
                                                // EntityName; the other change types in this switch
                                                // leave it unset.
                                                viewModel.EntityName = institution.InstitutionName;
                                            }
                                        }
                                        
                                        // Conditions are stored as enum index numbers, so simple comparison works
                                        // Extract and compare the conditions strings
                                        var originalConditions = originalConditionsJson.TryGetValue("Conditions", out var origCondProp) 
                                            ? (origCondProp.GetString() ?? string.Empty) 
                                            : string.Empty;
                                        // A missing key and a JSON null both become an empty
                                        // string, which shows as "(None)". GetString throws for a
                                        // number or an array, and the local catch handles that.
                                        // The strings are compared as stored, so listing the same
                                        // indexes in a different order still counts as a change.
                                        var proposedConditions = proposedConditionsJson.TryGetValue("Conditions", out var propCondProp) 
                                            ? (propCondProp.GetString() ?? string.Empty) 
                                            : string.Empty;
                                        
                                        // Direct comparison - conditions contain enum index numbers that can be compared directly
                                        CompareAndAddDifference(viewModel.Differences, "Conditions", "Institution Conditions", originalConditions, proposedConditions);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The exception is logged with its details, and the page still
                                    // renders with the error row as its only difference.
                                    _logger.LogError(ex, "Error processing UpdateConditions change request");
                                    // The key "Error" shows "(None)" against the message, because
                                    // the original value passed is empty.
                                    CompareAndAddDifference(viewModel.Differences, "Error", "Error", "", "Error processing condition changes");
                                }
                                break;
                                
                            // For both change types the proposed side is read as AddressInputDto.
                            // Only an update reads an original, and that is read as an Address
                            // entity, so only fields both types share are compared.
                            case "AddAddress":
                            case "UpdateAddress":
                                var addressDto = changeRequest.GetProposedData<TALTETRA.Dto.AddressInputDto>();
                                if (addressDto != null)
                                {
                                    viewModel.ProposedData = addressDto;
                                    if (changeRequest.ChangeType == "UpdateAddress")
                                    {
                                        var originalAddress = changeRequest.GetOriginalData<Address>();
                                        if (originalAddress != null)
                                        {
                                            viewModel.OriginalData = originalAddress;
                                            CompareAndAddDifference(viewModel.Differences, "AddressLine1", "Address Line 1", originalAddress.AddressLine1, addressDto.AddressLine1);
                                            CompareAndAddDifference(viewModel.Differences, "AddressLine2", "Address Line 2", originalAddress.AddressLine2, addressDto.AddressLine2);
                                            CompareAndAddDifference(viewModel.Differences, "AddressLine3", "Address Line 3", originalAddress.AddressLine3, addressDto.AddressLine3);
                                            CompareAndAddDifference(viewModel.Differences, "AddressLine4", "Address Line 4", originalAddress.AddressLine4, addressDto.AddressLine4);
                                            CompareAndAddDifference(viewModel.Differences, "PostalCode", "Postal Code", originalAddress.PostalCode, addressDto.PostalCode);
                                            // The original CityId may be null, while the proposed
                                            // one is always set. A missing original city shows as
                                            // "(None)".
                                            await CompareAndAddDifferenceWithName(viewModel.Differences, "CityId", "City", originalAddress.CityId?.ToString(), addressDto.CityId.ToString(), GetCityNameById);
                                        }
                                    }
                                    else // AddAddress
                                    {
                                        CompareAndAddDifference(viewModel.Differences, "AddressLine1", "Address Line 1", "", addressDto.AddressLine1);
                                        CompareAndAddDifference(viewModel.Differences, "AddressLine2", "Address Line 2", "", addressDto.AddressLine2);
                                        CompareAndAddDifference(viewModel.Differences, "AddressLine3", "Address Line 3", "", addressDto.AddressLine3);
                                        CompareAndAddDifference(viewModel.Differences, "AddressLine4", "Address Line 4", "", addressDto.AddressLine4);
                                        CompareAndAddDifference(viewModel.Differences, "PostalCode", "Postal Code", "", addressDto.PostalCode);
                                        // The empty original fails int.TryParse and shows
                                        // "(None)", while the proposed city id is resolved to its
                                        // name, or to "Unknown City" if the lookup finds nothing.
                                        await CompareAndAddDifferenceWithName(viewModel.Differences, "CityId", "City", "", addressDto.CityId.ToString(), GetCityNameById);
                                    }
                                }
                                break;
                            // On a delete, every address field gets a row, empty ones included,
                            // because the marker bypasses the equality test.
                            case "DeleteAddress":
                                var originalAddressForDelete = changeRequest.GetOriginalData<Address>();
                                if (originalAddressForDelete != null)
                                {
                                    viewModel.OriginalData = originalAddressForDelete;
                                    // Compare with original data using the Original column from ChangeRequest
                                    CompareAndAddDifference(viewModel.Differences, "AddressLine1", "Address Line 1", originalAddressForDelete.AddressLine1, "Will be deleted");
                                    CompareAndAddDifference(viewModel.Differences, "AddressLine2", "Address Line 2", originalAddressForDelete.AddressLine2, "Will be deleted");
                                    CompareAndAddDifference(viewModel.Differences, "AddressLine3", "Address Line 3", originalAddressForDelete.AddressLine3, "Will be deleted");
                                    CompareAndAddDifference(viewModel.Differences, "AddressLine4", "Address Line 4", originalAddressForDelete.AddressLine4, "Will be deleted");
                                    CompareAndAddDifference(viewModel.Differences, "PostalCode", "Postal Code", originalAddressForDelete.PostalCode, "Will be deleted");
                                    // The original city id is resolved to a name, while a null
                                    // CityId gives "(None)" and no lookup.
                                    await CompareAndAddDifferenceWithName(viewModel.Differences, "CityId", "City", originalAddressForDelete.CityId?.ToString(), "Will be deleted", GetCityNameById);
                                }
                                break;
                            // Institution email handling matches the practitioner email case
                            // above, with the same field keys and the same IsPrimary row that
                            // always appears on an add.
                            case "AddEmail":
                            case "UpdateEmail":
                                var emailInputDto = changeRequest.GetProposedData<TALTETRA.Dto.ContactEmailInputDto>();
                                if (emailInputDto != null)
                                {
                                    viewModel.ProposedData = emailInputDto;
                                    if (changeRequest.ChangeType == "UpdateEmail")
                                    {
                                        var originalEmail = changeRequest.GetOriginalData<ContactEmail>();
                                        if (originalEmail != null)
                                        {
                                            viewModel.OriginalData = originalEmail;
                                            CompareAndAddDifference(viewModel.Differences, "EmailAddress", "Email Address", originalEmail.EmailAddress, emailInputDto.EmailAddress);
                                            CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", originalEmail.IsPrimary.ToString(), emailInputDto.IsPrimary.ToString());
                                        }
                                    }
                                    else // AddEmail
                                    {
                                        CompareAndAddDifference(viewModel.Differences, "EmailAddress", "Email Address", "", emailInputDto.EmailAddress);
                                        CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", "", emailInputDto.IsPrimary.ToString());
                                    }
                                }
                                break;
                            case "DeleteEmail":
                                // For delete operations, only show the original object from ChangeRequest
                                var originalEmailForDeleteInst = changeRequest.GetOriginalData<ContactEmail>();
                                if (originalEmailForDeleteInst != null)
                                {
                                    viewModel.OriginalData = originalEmailForDeleteInst;
                                    // Compare with original data using the Original column from ChangeRequest
                                    CompareAndAddDifference(viewModel.Differences, "EmailAddress", "Email Address", originalEmailForDeleteInst.EmailAddress, "Will be deleted");
                                    CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", originalEmailForDeleteInst.IsPrimary.ToString(), "Will be deleted");
                                }
                                break;
                            // Institution phone changes mirror the practitioner phone case and use
                            // the keys "Number" and "IsPrimary".
                            case "AddPhone":
                            case "UpdatePhone":
                                var phoneInputDto = changeRequest.GetProposedData<TALTETRA.Dto.ContactPhoneInputDto>();
                                if (phoneInputDto != null)
                                {
                                    viewModel.ProposedData = phoneInputDto;
                                    if (changeRequest.ChangeType == "UpdatePhone")
                                    {
                                        var originalPhone = changeRequest.GetOriginalData<ContactPhone>();
                                        if (originalPhone != null)
                                        {
                                            viewModel.OriginalData = originalPhone;
                                            CompareAndAddDifference(viewModel.Differences, "Number", "Phone Number", originalPhone.Number, phoneInputDto.Number);
                                            CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", originalPhone.IsPrimary.ToString(), phoneInputDto.IsPrimary.ToString());
                                        }
                                    }
                                    else // AddPhone
                                    {
                                        CompareAndAddDifference(viewModel.Differences, "Number", "Phone Number", "", phoneInputDto.Number);
                                        CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", "", phoneInputDto.IsPrimary.ToString());
                                    }
                                }
                                break;
                            case "DeletePhone":
                                // For delete operations, only show the original object from ChangeRequest
                                var originalPhoneForDeleteInst = changeRequest.GetOriginalData<ContactPhone>();
                                if (originalPhoneForDeleteInst != null)
                                {
                                    viewModel.OriginalData = originalPhoneForDeleteInst;
                                    // Compare with original data using the Original column from ChangeRequest
                                    CompareAndAddDifference(viewModel.Differences, "Number", "Phone Number", originalPhoneForDeleteInst.Number, "Will be deleted");
                                    CompareAndAddDifference(viewModel.Differences, "IsPrimary", "Is Primary", originalPhoneForDeleteInst.IsPrimary.ToString(), "Will be deleted");
                                }
                                break;
                            // Units are read as the InstitutionUnit entity on both sides,
                            // including the nested unit head and its person.
                            case "AddUnit":
                            case "UpdateUnit":
                                var unitProposedData = changeRequest.GetProposedData<TALTETRA.InstitutionUnit>();
                                // Without readable proposed unit data, an add or update shows
                                // nothing at all.
                                if (unitProposedData != null)
                                {
                                    viewModel.ProposedData = unitProposedData;
                                    if (changeRequest.ChangeType == "UpdateUnit")
                                    {
                                        var originalUnit = changeRequest.GetOriginalData<TALTETRA.InstitutionUnit>();
                                        if (originalUnit != null)
                                        {
                                            viewModel.OriginalData = originalUnit;
                                            // The unit name is compared exactly, and the sub type
                                            // is resolved to a name only when its id text changed.
                                            CompareAndAddDifference(viewModel.Differences, "UnitName", "Unit Name", originalUnit.UnitName, unitProposedData.UnitName);
                                            await CompareAndAddDifferenceWithName(viewModel.Differences, "UnitSubTypeId", "Unit Sub Type", originalUnit.UnitSubTypeId.ToString(), unitProposedData.UnitSubTypeId.ToString(), GetUnitSubTypeNameById);
                                            
                                            // Compare Unit Head fields
                                            if (originalUnit.InstitutionUnitHead != null && unitProposedData.InstitutionUnitHead != null)
                                            {
                                                // Head fields are compared only when both versions
                                                // have a head, so adding or removing a head on its
                                                // own produces no head rows. A missing Person on
                                                // either side reads as "" and shows as "(None)".
                                                CompareAndAddDifference(viewModel.Differences, "UnitHeadFirstName", "Unit Head First Name", originalUnit.InstitutionUnitHead.Person?.FirstName ?? "", unitProposedData.InstitutionUnitHead.Person?.FirstName ?? "");
                                                CompareAndAddDifference(viewModel.Differences, "UnitHeadMiddleName", "Unit Head Middle Name", originalUnit.InstitutionUnitHead.Person?.MiddleName ?? "", unitProposedData.InstitutionUnitHead.Person?.MiddleName ?? "");
                                                CompareAndAddDifference(viewModel.Differences, "UnitHeadLastName", "Unit Head Last Name", originalUnit.InstitutionUnitHead.Person?.LastName ?? "", unitProposedData.InstitutionUnitHead.Person?.LastName ?? "");
                                                // Head profession ids resolve through the same
                                                // profession lookup that practitioners use.
                                                await CompareAndAddDifferenceWithName(viewModel.Differences, "UnitHeadProfessionId", "Unit Head Profession", originalUnit.InstitutionUnitHead.ProfessionId.ToString(), unitProposedData.InstitutionUnitHead.ProfessionId.ToString(), GetProfessionNameById);
                                            }
                                        }
                                    }
                                    else // AddUnit
                                    {
                                        // On an add, the unit name row appears unless the name is
                                        // empty, and the sub type row appears whenever its id text
                                        // is not empty.
                                        CompareAndAddDifference(viewModel.Differences, "UnitName", "Unit Name", "", unitProposedData.UnitName);
                                        await CompareAndAddDifferenceWithName(viewModel.Differences, "UnitSubTypeId", "Unit Sub Type", "", unitProposedData.UnitSubTypeId.ToString(), GetUnitSubTypeNameById);
                                        
                                        // Show Unit Head fields for AddUnit
                                        if (unitProposedData.InstitutionUnitHead != null)
                                        {
                                            // Head name rows appear only for filled names, while
                                            // the head profession row appears whenever its id text
                                            // is not empty.
                                            CompareAndAddDifference(viewModel.Differences, "UnitHeadFirstName", "Unit Head First Name", "", unitProposedData.InstitutionUnitHead.Person?.FirstName ??  "");
                                            CompareAndAddDifference(viewModel.Differences, "UnitHeadMiddleName", "Unit Head Middle Name", "", unitProposedData.InstitutionUnitHead.Person?.MiddleName ?? "");
                                            CompareAndAddDifference(viewModel.Differences, "UnitHeadLastName", "Unit Head Last Name", "", unitProposedData.InstitutionUnitHead.Person?.LastName ?? "");
                                            await CompareAndAddDifferenceWithName(viewModel.Differences, "UnitHeadProfessionId", "Unit Head Profession", "", unitProposedData.InstitutionUnitHead.ProfessionId.ToString(), GetProfessionNameById);
                                        }
                                    }
                                }
                                break;
                            // A unit delete shows the unit name and the name of its sub type, plus
                            // a combined head name when a head exists, each set against the
                            // marker.
                            case "DeleteUnit":
                                // For delete operations, only show the original data
                                var deleteOriginalData = changeRequest.GetOriginalData<TALTETRA.InstitutionUnit>();
                                if (deleteOriginalData != null)
                                {
                                    viewModel.OriginalData = deleteOriginalData;
                                    CompareAndAddDifference(viewModel.Differences, "UnitName", "Unit Name", deleteOriginalData.UnitName, "Will be deleted");
                                    await CompareAndAddDifferenceWithName(viewModel.Differences, "UnitSubTypeId", "Unit Sub Type", deleteOriginalData.UnitSubTypeId.ToString(), "Will be deleted", GetUnitSubTypeNameById);

                                    // Show Unit Head fields for DeleteUnit with "Will be deleted"
                                    if (deleteOriginalData.InstitutionUnitHead != null)
                                    {
                                        // The head's first and last names are joined here, so a
                                        // missing Person shows as a single space.
                                        CompareAndAddDifference(viewModel.Differences, "UnitHeadName", "Unit Head Name", deleteOriginalData.InstitutionUnitHead.Person?.FirstName + " " + deleteOriginalData.InstitutionUnitHead.Person?.LastName, "Will be deleted");
                                    }
                                }
                                break;
                            default:
                                // Other change types are compared as practitioner data
                                var originalPractitionerData = changeRequest.GetOriginalData<Practitioner>();
                                var proposedPractitionerData = changeRequest.GetProposedData<Practitioner>();
                                viewModel.OriginalData = originalPractitionerData;
                                viewModel.ProposedData = proposedPractitionerData;

                                CompareAndAddDifference(viewModel.Differences, "FirstName", "First Name", originalPractitionerData.FirstName, proposedPractitionerData.FirstName);
                                CompareAndAddDifference(viewModel.Differences, "MiddleName", "Middle Name", originalPractitionerData.MiddleName, proposedPractitionerData.MiddleName);
                                CompareAndAddDifference(viewModel.Differences, "LastName", "Last Name", originalPractitionerData.LastName, proposedPractitionerData.LastName);
                                CompareAndAddDifference(viewModel.Differences, "PracticeNumber", "Practice Number", originalPractitionerData.PracticeNumber, proposedPractitionerData.PracticeNumber);
                                CompareAndAddDifference(viewModel.Differences, "PracticeStartDate", "Practice Start Date", originalPractitionerData.PracticeStartDate?.ToString("yyyy-MM-dd"), proposedPractitionerData.PracticeStartDate?.ToString("yyyy-MM-dd"));
                                CompareAndAddDifference(viewModel.Differences, "DateOfBirth", "Date of Birth", originalPractitionerData.DateOfBirth?.ToString("yyyy-MM-dd"), proposedPractitionerData.DateOfBirth?.ToString("yyyy-MM-dd"));
                                
                                // Handle lookup IDs with name lookup
                                await CompareAndAddDifferenceWithName(viewModel.Differences, "TitleId", "Title", originalPractitionerData.TitleId.ToString(), proposedPractitionerData.TitleId.ToString(), GetTitleNameById);
                                await CompareAndAddDifferenceWithName(viewModel.Differences, "GenderId", "Gender", originalPractitionerData.GenderId.ToString(), proposedPractitionerData.GenderId.ToString(), GetGenderNameById);
                                await CompareAndAddDifferenceWithName(viewModel.Differences, "ProfessionId", "Profession", originalPractitionerData.ProfessionId.ToString(), proposedPractitionerData.ProfessionId.ToString(), GetProfessionNameById);
                                await CompareAndAddDifferenceWithName(viewModel.Differences, "StatusId", "Status", originalPractitionerData.StatusId.ToString(), proposedPractitionerData.StatusId.ToString(), GetPractitionerStatusNameById);
                                break;
                        }
                        break;
                }
            }

            // Each branch above that fails to parse leaves Differences empty, and the page still
            // renders.
            return View("~/Views/SG/ChangeRequest/Details.cshtml", viewModel);
        }
        catch (Exception ex)
        {
            // Only the controller name is logged as the message, with the exception attached, and
            // the user sees the shared generic error text.
            _logger.LogError(ex, "ChangeRequestReviewController");
            TempData["Message"] = SystemMessages.Message.ErrorMessage;
            TempData["MessageType"] = "error";
            return RedirectToAction("PendingRequests");
        }
    }
    
    /// <summary>
    /// Approval runs two steps in order: the new status is saved first, and then ApplyChanges
    /// writes the proposed data to the target. The comments value is bound from the posted form.
    /// </summary>
    [HttpPost("approve/{id}")]
    public async Task<IActionResult> Approve(string id, string comments)
    {
        try
        {
            // SG permission check
            var permissionCheck = CheckSecretaryGeneralPermission();
            if (permissionCheck != null) return permissionCheck;

            // A non-numeric id throws FormatException, which the catch below turns into the
            // generic error message.
            var changeRequestId = long.Parse(id);
            var changeRequest = await _changeRequest.GetById(changeRequestId);
            
            // Only a null result counts as not found here.
            if (changeRequest == null)
            {
                TempData["Message"] = "Change request not found.";
                TempData["MessageType"] = "error";
                return RedirectToAction("PendingRequests");
            }

            // Update status
            changeRequest.Status = "Approved";
            // Comments are stored as posted; this action checks neither their length nor whether
            // they are empty.
            changeRequest.ReviewComments = comments;
            // The permission check above returned early when there was no session, so these reads
            // expect a user. Each read asks the session service again.
            changeRequest.ReviewedBy = LoggedInUser!.EmailAddress;
            changeRequest.UpdatedBy = LoggedInUser!.EmailAddress;

            // The request is saved with its new status before anything is applied, so the status
            // change does not depend on the apply step.
            var updateResult = await _changeRequest.UpdateStatus(changeRequest);
            if (updateResult)
            {
                // Apply the changes
                var applyResult = await _changeRequest.ApplyChanges(changeRequestId);
                // When applying fails, the request stays recorded as approved, the user gets a
                // warning, and no audit entry is written. On success the audit entry stores the
                // status, entity type and entity id under the request id and the reviewer's email.
                if (applyResult)
                {
                    // Create audit log
                    await _audit.CreateAuditLog(
                        "ChangeRequest",
                        changeRequestId.ToString(),
                        new { Status = "Approved", changeRequest.EntityType, changeRequest.EntityId },
                        "APPROVE",
                        LoggedInUser!.EmailAddress
                    );

                    TempData["Message"] = "Change request approved and changes applied successfully.";
                    TempData["MessageType"] = "success";
                }
                else
                {
                    TempData["Message"] = "Change request approved but failed to apply changes.";
                    TempData["MessageType"] = "warning";
                }
            }
            else
            {
                TempData["Message"] = "Failed to approve change request.";
                TempData["MessageType"] = "error";
            }

            // Every outcome, success or failure, carries its TempData message back to the pending
            // list.
            return RedirectToAction("PendingRequests");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ChangeRequestReviewController");
            TempData["Message"] = SystemMessages.Message.ErrorMessage;
            TempData["MessageType"] = "error";
            return RedirectToAction("PendingRequests");
        }
    }

    /// <summary>
    /// Rejecting changes only the status and review fields; no proposed data is applied to the
    /// target entity.
    /// </summary>
    [HttpPost("reject/{id}")]
    public async Task<IActionResult> Reject(string id, string comments)
    {
        try
        {
            // SG permission check
            var permissionCheck = CheckSecretaryGeneralPermission();
            if (permissionCheck != null) return permissionCheck;

            var changeRequestId = long.Parse(id);
            var changeRequest = await _changeRequest.GetById(changeRequestId);
            
            if (changeRequest == null)
            {
                TempData["Message"] = "Change request not found.";
                TempData["MessageType"] = "error";
                return RedirectToAction("PendingRequests");
            }

            // Update status
            changeRequest.Status = "Rejected";
            changeRequest.ReviewComments = comments;
            changeRequest.ReviewedBy = LoggedInUser!.EmailAddress;
            changeRequest.UpdatedBy = LoggedInUser!.EmailAddress;

            // The audit entry depends only on the status update succeeding.
            var updateResult = await _changeRequest.UpdateStatus(changeRequest);
            // When the save fails, no audit entry is written and the user sees the error message.
            if (updateResult)
            {
                // Create audit log
                await _audit.CreateAuditLog(
                    "ChangeRequest",
                    changeRequestId.ToString(),
                    new { Status = "Rejected", changeRequest.EntityType, changeRequest.EntityId },
                    "REJECT",
                    LoggedInUser!.EmailAddress
                );

                TempData["Message"] = "Change request rejected successfully.";
                TempData["MessageType"] = "success";
            }
            else
            {
                TempData["Message"] = "Failed to reject change request.";
                TempData["MessageType"] = "error";
            }

            return RedirectToAction("PendingRequests");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ChangeRequestReviewController");
            TempData["Message"] = SystemMessages.Message.ErrorMessage;
            TempData["MessageType"] = "error";
            return RedirectToAction("PendingRequests");
        }
    }

    /// <summary>
    /// Lists every approved and rejected request, deletions included, each with a display name.
    /// Entity types without a case keep an empty name. Lookups that return nothing fall back to a
    /// "#id" label.
    /// </summary>
    [HttpGet("history")]
    public async Task<IActionResult> History()
    {
        try
        {
            // SG permission check
            var permissionCheck = CheckSecretaryGeneralPermission();
            if (permissionCheck != null) return permissionCheck;

            // Each status is fetched in full, and each row then makes its own entity lookup, so
            // the page costs one lookup per listed request.
            var approvedRequests = await _changeRequest.GetByStatus("Approved");
            // Both status lists are read in full, with no search text or date window, unlike the
            // pending list.
            var rejectedRequests = await _changeRequest.GetByStatus("Rejected");
            var viewModel = new ChangeRequestListViewModel
            {
                ApprovedRequests = new List<ChangeRequestViewModel>(),
                RejectedRequests = new List<ChangeRequestViewModel>()
            };

            // Rows keep the order returned by GetByStatus, and approved and rejected requests go
            // into separate lists of the same model.
            foreach (var request in approvedRequests)
            {
                string entityName = "";
                switch (request.EntityType)
                {
                    case "Practitioner":
                        var practitioner = await _practitioner.GetPractitioner(request.EntityId);
                        // With EntityId 7 and no practitioner found, the label reads "Practitioner
                        // #7".
                        entityName = practitioner != null ? $"{practitioner.FirstName} {practitioner.LastName}" : $"Practitioner #{request.EntityId}";
                        break;
                    case "Institution":
                        var institution = await _institution.GetById((int)request.EntityId);
                        entityName = institution != null ? institution.InstitutionName : $"Institution #{request.EntityId}";
                        break;
                    // Link requests take their name from the change description, with no lookup.
                    case "PractitionerInstitution":
                        entityName = !string.IsNullOrEmpty(request.ChangeDescription) ? request.ChangeDescription : $"Practitioner Institution Link #{request.EntityId}";
                        break;
                    case "PractitionersInCharge":
                        var institutionForPractitioners = await _institution.GetById((int)request.EntityId);
                        entityName = institutionForPractitioners != null ? $"Practitioners in Charge for {institutionForPractitioners.InstitutionName}" : $"Practitioners in Charge for Institution #{request.EntityId}";
                        break;
                    case "InstitutionUnit":
                        var institutionForUnit = await _institution.GetById((int)request.EntityId);
                        var unitSuffix = "";
                        // The change description is added after a dash only when it is present.
                        if (!string.IsNullOrEmpty(request.ChangeDescription))
                        {
                            unitSuffix = " - " + request.ChangeDescription;
                        }
                        // For example, with institution 12 not found and the description "Ward B",
                        // the label reads "Unit for Institution #12 - Ward B". With no description
                        // it ends at "#12".
                        entityName = institutionForUnit != null ? $"Unit for {institutionForUnit.InstitutionName}{unitSuffix}" : $"Unit for Institution #{request.EntityId}{unitSuffix}";
                        break;
                    case "PractitionerEmail":
                        var practitionerForEmail = await _practitioner.GetPractitioner(request.EntityId);
                        // Email labels here begin with "Email for", while the pending list uses
                        // "Email Change for".
                        entityName = practitionerForEmail != null ? $"Email for {practitionerForEmail.FirstName} {practitionerForEmail.LastName}" : $"Email for Practitioner #{request.EntityId}";
                        break;
                }

                // History rows also carry ReviewDate, ReviewedBy and ReviewComments, which the
                // pending rows leave unset.
                viewModel.ApprovedRequests.Add(new ChangeRequestViewModel
                {
                    ChangeRequestId = request.ChangeRequestId,
                    EntityType = request.EntityType,
                    EntityId = request.EntityId,
                    EntityName = entityName,
                    ChangeDescription = request.ChangeDescription,
                    SubmissionDate = request.SubmissionDate,
                    SubmittedBy = request.SubmittedBy,
                    Status = request.Status,
                    ReviewDate = request.ReviewDate,
                    ReviewedBy = request.ReviewedBy,
                    ReviewComments = request.ReviewComments
                });
            }

            // Rejected requests go through the same naming rules as the approved loop above, so a
            // change to one switch needs the same change in the other to keep the two lists
            // consistent.
            foreach (var request in rejectedRequests)
            {
                string entityName = "";
                switch (request.EntityType)
                {
                    case "Practitioner":
                        var practitioner = await _practitioner.GetPractitioner(request.EntityId);
                        entityName = practitioner != null ? $"{practitioner.FirstName} {practitioner.LastName}" : $"Practitioner #{request.EntityId}";
                        break;
                    case "Institution":
                        var institution = await _institution.GetById((int)request.EntityId);
                        entityName = institution != null ? institution.InstitutionName : $"Institution #{request.EntityId}";
                        break;
                    case "PractitionerInstitution":
                        entityName = !string.IsNullOrEmpty(request.ChangeDescription) ? request.ChangeDescription : $"Practitioner Institution Link #{request.EntityId}";
                        break;
                    case "PractitionersInCharge":
                        var institutionForPractitioners = await _institution.GetById((int)request.EntityId);
                        entityName = institutionForPractitioners != null ? $"Practitioners in Charge for {institutionForPractitioners.InstitutionName}" : $"Practitioners in Charge for Institution #{request.EntityId}";
                        break;
                    case "InstitutionUnit":
                        var institutionForUnit = await _institution.GetById((int)request.EntityId);
                        var unitSuffix = "";
                        if (!string.IsNullOrEmpty(request.ChangeDescription))
                        {
                            unitSuffix = " - " + request.ChangeDescription;
                        }
                        entityName = institutionForUnit != null ? $"Unit for {institutionForUnit.InstitutionName}{unitSuffix}" : $"Unit for Institution #{request.EntityId}{unitSuffix}";
                        break;
                    case "PractitionerEmail":
                        var practitionerForEmail = await _practitioner.GetPractitioner(request.EntityId);
                        entityName = practitionerForEmail != null ? $"Email for {practitionerForEmail.FirstName} {practitionerForEmail.LastName}" : $"Email for Practitioner #{request.EntityId}";
                        break;
                }

                viewModel.RejectedRequests.Add(new ChangeRequestViewModel
                {
                    ChangeRequestId = request.ChangeRequestId,
                    EntityType = request.EntityType,
                    EntityId = request.EntityId,
                    EntityName = entityName,
                    ChangeDescription = request.ChangeDescription,
                    SubmissionDate = request.SubmissionDate,
                    SubmittedBy = request.SubmittedBy,
                    Status = request.Status,
                    ReviewDate = request.ReviewDate,
                    ReviewedBy = request.ReviewedBy,
                    ReviewComments = request.ReviewComments
                });
            }

            return View("~/Views/SG/ChangeRequest/History.cshtml", viewModel);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ChangeRequestReviewController");
            // Unlike the other actions, a failure here goes to the shared error page, because
            // redirecting back to history would fail again.
            return RedirectToAction("Error", "Home");
        }
    }

    /// <summary>
    /// Display all pending deletion requests
    /// </summary>
    [HttpGet("pending-deletions")]
    public async Task<IActionResult> PendingDeletions()
    {
        try
        {
            // SG permission check
            var permissionCheck = CheckSecretaryGeneralPermission();
            if (permissionCheck != null) return permissionCheck;

            // Get all pending deletion requests
            var pendingRequests = await _changeRequest.GetByStatus("Pending");
            // FindAll keeps only "Delete" rows whose entity type is not "InstitutionUnit". Unlike
            // the main pending list, no search text or date window applies here.
            var deletionRequests = pendingRequests.FindAll(cr => cr.ChangeType == "Delete" && cr.EntityType != "InstitutionUnit");

            var viewModel = new List<ChangeRequestViewModel>();

            // A row is named without any live lookup whenever the request's stored original data
            // can be read.
            foreach (var request in deletionRequests)
            {
                string entityName = "";
                switch (request.EntityType)
                {
                    case "Practitioner":
                        // The name comes first from the record saved on the request, so deleted
                        // entities still have a name. The live record is used only when the saved
                        // data cannot be read.
                        var practitioner = request.GetOriginalData<TALTETRA.Practitioner>();
                        if (practitioner != null)
                            entityName = $"{practitioner.FirstName} {practitioner.LastName}";
                        else
                        {
                            var practitionerEntity = await _practitioner.GetPractitioner(request.EntityId);
                            entityName = practitionerEntity != null ? $"{practitionerEntity.FirstName} {practitionerEntity.LastName}" : $"Practitioner #{request.EntityId}";
                        }
                        break;
                    case "Institution":
                        // Institution names come the same way: the stored snapshot first, then the
                        // live record, and "Institution #id" when both fail.
                        var institution = request.GetOriginalData<TALTETRA.Institution>();
                        if (institution != null)
                            entityName = institution.InstitutionName;
                        else
                        {
                            var institutionEntity = await _institution.GetById((int)request.EntityId);
                            entityName = institutionEntity != null ? institutionEntity.InstitutionName : $"Institution #{request.EntityId}";
                        }
                        break;
                    case "InstitutionUnit":
                        var institutionUnit = request.GetOriginalData<TALTETRA.InstitutionUnit>();
                        if (institutionUnit != null)
                            entityName = $"Unit {institutionUnit.UnitName}";
                        else
                        {
                            var institutionForUnit = await _institution.GetById((int)request.EntityId);
                            var unitSuffix = "";
                            if (!string.IsNullOrEmpty(request.ChangeDescription))
                            {
                                unitSuffix = " - " + request.ChangeDescription;
                            }
                            entityName = institutionForUnit != null ? $"Unit for {institutionForUnit.InstitutionName}{unitSuffix}" : $"Unit for Institution #{request.EntityId}{unitSuffix}";
                        }
                        break;
                }

                // ChangeType is copied here, unlike in the main pending list, and because of the
                // filter above it is always "Delete".
                viewModel.Add(new ChangeRequestViewModel
                {
                    ChangeRequestId = request.ChangeRequestId,
                    EntityType = request.EntityType,
                    EntityId = request.EntityId,
                    EntityName = entityName,
                    ChangeDescription = request.ChangeDescription,
                    SubmissionDate = request.SubmissionDate,
                    SubmittedBy = request.SubmittedBy,
                    Status = request.Status,
                    ChangeType = request.ChangeType
                });
            }

            return View("~/Views/SG/ChangeRequest/PendingDeletions.cshtml", viewModel);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ChangeRequestReviewController");
            // Failures go to the shared error page rather than back to this list with a TempData
            // message.
            return RedirectToAction("Error", "Home");
        }
    }

    /// <summary>
    /// Display details of a deletion request
    /// </summary>
    [HttpGet("deletion-details/{id}")]
    public async Task<IActionResult> DeletionDetails(string id)
    {
        // The view model starts with only the request, and entity details are added below for
        // practitioners and institutions.
        try
        {
            // SG permission check
            var permissionCheck = CheckSecretaryGeneralPermission();
            if (permissionCheck != null) return permissionCheck;

            var changeRequestId = long.Parse(id);
            var changeRequest = await _changeRequest.GetById(changeRequestId);

            // A missing request returns to the pending deletions list rather than the main pending
            // list.
            if (changeRequest == null)
            {
                TempData["Message"] = "Change request not found.";
                TempData["MessageType"] = "error";
                return RedirectToAction("PendingDeletions");
            }

            // These two checks stop this page from showing requests that belong to the normal
            // change-request flow.
            if (changeRequest.ChangeType != "Delete")
            {
                TempData["Message"] = "This is not a deletion request.";
                TempData["MessageType"] = "error";
                return RedirectToAction("PendingDeletions");
            }

            // Institution unit deletions are handled as change requests, not as deletion requests
            if (changeRequest.EntityType == "InstitutionUnit")
            {
                TempData["Message"] = "Institution unit deletions are handled as change requests, not as general deletion requests.";
                TempData["MessageType"] = "error";
                return RedirectToAction("PendingDeletions");
            }

            // Build deletion request view model with entity details
            var viewModel = new DeletionRequestViewModel
            {
                ChangeRequest = changeRequest
            };

            // The practitioner and everything linked to it are loaded live, so the reviewer sees
            // what deleting it would affect. A missing practitioner leaves only the request itself
            // on the page.
            if (changeRequest.EntityType == "Practitioner")
            {
                var practitioner = await _practitioner.GetPractitioner(changeRequest.EntityId);
                if (practitioner != null)
                {
                    viewModel.Practitioner = practitioner;
                    var personId = practitioner.PersonId;
                    // Contact, address and institution links are keyed by PersonId, not by
                    // PractitionerId.
                    viewModel.PractitionerEmails = await _personEmail.GetContactEmails(personId);
                    // These reads run one after another, all keyed by the same PersonId.
                    viewModel.PractitionerPhones = await _personPhone.GetContactPhones(personId);
                    viewModel.PractitionerAddresses = await _personAddress.GetAddress(personId);
                    viewModel.PractitionerInstitutions = await _practInst.GetInstitutions(personId);
                }
            }
            else if (changeRequest.EntityType == "Institution")
            {
                // EntityId is cast to int for the institution lookup, and the institution's own
                // InstitutionId is used for every related read that follows.
                var institution = await _institution.GetById((int)changeRequest.EntityId);
                if (institution != null)
                {
                    viewModel.Institution = institution;
                    var instId = institution.InstitutionId;
                    viewModel.InstitutionEmails = await _instEmail.GetContactEmails(instId);
                    viewModel.InstitutionPhones = await _instPhone.GetContactPhones(instId);
                    viewModel.InstitutionAddresses = await _instAddress.GetAddress(instId);
                    // All of the institution's units are listed, not only those named in the
                    // request.
                    viewModel.InstitutionUnits = await _instUnit.GetInstitutionUnits(instId);
                    // The institution page also lists every practitioner linked to it, besides its
                    // own contacts and units.
                    viewModel.InstitutionPractitioners = await _practitioner.GetAllByInstitutionId(instId);
                }
            }
            else if (changeRequest.EntityType == "InstitutionUnit")
            {
                var institution = await _institution.GetById((int)changeRequest.EntityId);
                if (institution != null)
                {
                    viewModel.Institution = institution;
                    
                    // Get the unit being deleted
                    var unit = changeRequest.GetOriginalData<InstitutionUnit>();
                    if (unit != null)
                    {
                        viewModel.InstitutionUnits = new List<InstitutionUnit> { unit };
                    }
                    else
                    {
                        // If we can't parse the original data, show all units
                        viewModel.InstitutionUnits = await _instUnit.GetInstitutionUnits(institution.InstitutionId);
                    }
                }
            }

            return View("~/Views/SG/ChangeRequest/DeletionDetails.cshtml", viewModel);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ChangeRequestReviewController");
            TempData["Message"] = SystemMessages.Message.ErrorMessage;
            TempData["MessageType"] = "error";
            return RedirectToAction("PendingDeletions");
        }
    }

    /// <summary>
    /// Approves a "Delete" request. The status is saved first, and then the target is deleted
    /// according to its EntityType. "InstitutionUnit" requests are not turned away here; the branch
    /// below soft-deletes them.
    /// </summary>
    [HttpPost("approve-deletion/{id}")]
    public async Task<IActionResult> ApproveDeletion(string id, string comments)
    {
        try
        {
            // SG permission check
            var permissionCheck = CheckSecretaryGeneralPermission();
            if (permissionCheck != null) return permissionCheck;

            var changeRequestId = long.Parse(id);
            var changeRequest = await _changeRequest.GetById(changeRequestId);

            if (changeRequest == null)
            {
                TempData["Message"] = "Change request not found.";
                TempData["MessageType"] = "error";
                return RedirectToAction("PendingDeletions");
            }

            // Only "Delete" requests may be approved here. Other types go through Approve, which
            // applies the stored changes.
            if (changeRequest.ChangeType != "Delete")
            {
                TempData["Message"] = "This is not a deletion request.";
                TempData["MessageType"] = "error";
                return RedirectToAction("PendingDeletions");
            }

            // Update status
            changeRequest.Status = "Approved";
            changeRequest.ReviewComments = comments;
            changeRequest.ReviewedBy = LoggedInUser!.EmailAddress;
            changeRequest.UpdatedBy = LoggedInUser!.EmailAddress;
            // Both deletion actions stamp ReviewDate here.
            changeRequest.ReviewDate = DateTime.Now;

            // The status is saved before the delete runs. When the delete then fails, the request
            // stays approved with a warning and no audit entry.
            var updateResult = await _changeRequest.UpdateStatus(changeRequest);
            if (updateResult)
            {
                // This stays false when the target cannot be found, so a missing entity reports
                // the same as a failed delete.
                bool deletionSuccessful = false;

                // Handle deletion based on entity type
                if (changeRequest.EntityType == "Practitioner")
                {
                    // The practitioner is loaded again live and deleted by its own PractitionerId,
                    // with the reviewer's email passed along.
                    var practitioner = await _practitioner.GetPractitioner(changeRequest.EntityId);
                    if (practitioner != null)
                    {
                        int deleteResult = await _practitioner.DeleteByPractitionerId(practitioner.PractitionerId, LoggedInUser!.EmailAddress);
                        // A delete counts as done only when at least one row was affected.
                        deletionSuccessful = deleteResult > 0;
                    }
                }
                else if (changeRequest.EntityType == "Institution")
                {
                    // Institutions follow the same pattern: a live lookup by the int-cast
                    // EntityId, then a delete by InstitutionId with the reviewer's email, and a
                    // positive row count means success.
                    var institution = await _institution.GetById((int)changeRequest.EntityId);
                    if (institution != null)
                    {
                        int deleteResult = await _institution.DeleteByInstitutionId(institution.InstitutionId, LoggedInUser!.EmailAddress);
                        deletionSuccessful = deleteResult > 0;
                    }
                }
                else if (changeRequest.EntityType == "InstitutionUnit")
                {
                    // Parse the unit data from OriginalData since we store the current unit data there for deletions
                    var unitData = changeRequest.GetOriginalData<InstitutionUnit>();
                    // When the stored unit cannot be read, nothing is deleted and the user gets
                    // the warning message.
                    if (unitData != null)
                    {
                        // Use soft delete for institution units
                        var unitToDelete = new InstitutionUnit
                        {
                            UnitId = unitData.UnitId,
                            Active = false,
                            UpdatedBy = LoggedInUser!.EmailAddress
                        };
                        // Only UnitId, Active and UpdatedBy are set on the object passed to
                        // UpdateStatus, and its boolean result becomes the success flag.
                        deletionSuccessful = await _instUnit.UpdateStatus(unitToDelete);
                    }
                }

                // The audit entry adds ChangeType "Delete" to the usual fields and uses the action
                // tag "APPROVE_DELETE".
                if (deletionSuccessful)
                {
                    // Create audit log
                    await _audit.CreateAuditLog(
                        "ChangeRequest",
                        changeRequestId.ToString(),
                        new { Status = "Approved", changeRequest.EntityType, changeRequest.EntityId, ChangeType = "Delete" },
                        "APPROVE_DELETE",
                        LoggedInUser!.EmailAddress
                    );

                    // The entity type is used as written, so an approved practitioner deletion
                    // reads "Practitioner deleted successfully."
                    TempData["Message"] = $"{changeRequest.EntityType} deleted successfully.";
                    TempData["MessageType"] = "success";
                }
                else
                {
                    // The entity type is lower-cased so it reads naturally in the middle of the
                    // sentence.
                    TempData["Message"] = $"Change request approved but failed to delete {changeRequest.EntityType.ToLower()}.";
                    TempData["MessageType"] = "warning";
                }
            }
            else
            {
                TempData["Message"] = "Failed to approve deletion request.";
                TempData["MessageType"] = "error";
            }

            return RedirectToAction("PendingDeletions");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ChangeRequestReviewController");
            TempData["Message"] = SystemMessages.Message.ErrorMessage;
            TempData["MessageType"] = "error";
            return RedirectToAction("PendingDeletions");
        }
    }

    /// <summary>
    /// Rejects a deletion request. Nothing is deleted; only the status and review fields change,
    /// and an audit entry follows a successful save.
    /// </summary>
    [HttpPost("reject-deletion/{id}")]
    public async Task<IActionResult> RejectDeletion(string id, string comments)
    {
        try
        {
            // SG permission check
            var permissionCheck = CheckSecretaryGeneralPermission();
            if (permissionCheck != null) return permissionCheck;

            var changeRequestId = long.Parse(id);
            var changeRequest = await _changeRequest.GetById(changeRequestId);

            if (changeRequest == null)
            {
                TempData["Message"] = "Change request not found.";
                TempData["MessageType"] = "error";
                return RedirectToAction("PendingDeletions");
            }

            // As in ApproveDeletion, only "Delete" requests are accepted, and the entity type is
            // not checked here.
            if (changeRequest.ChangeType != "Delete")
            {
                TempData["Message"] = "This is not a deletion request.";
                TempData["MessageType"] = "error";
                return RedirectToAction("PendingDeletions");
            }

            // Update status
            changeRequest.Status = "Rejected";
            changeRequest.ReviewComments = comments;
            changeRequest.ReviewedBy = LoggedInUser!.EmailAddress;
            changeRequest.UpdatedBy = LoggedInUser!.EmailAddress;
            changeRequest.ReviewDate = DateTime.Now;

            var updateResult = await _changeRequest.UpdateStatus(changeRequest);
            if (updateResult)
            {
                // Create audit log
                await _audit.CreateAuditLog(
                    "ChangeRequest",
                    changeRequestId.ToString(),
                    new { Status = "Rejected", changeRequest.EntityType, changeRequest.EntityId, ChangeType = "Delete" },
                    "REJECT_DELETE",
                    LoggedInUser!.EmailAddress
                );

                TempData["Message"] = "Deletion request rejected successfully.";
                TempData["MessageType"] = "success";
            }
            else
            {
                TempData["Message"] = "Failed to reject deletion request.";
                TempData["MessageType"] = "error";
            }

            return RedirectToAction("PendingDeletions");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ChangeRequestReviewController");
            TempData["Message"] = SystemMessages.Message.ErrorMessage;
            TempData["MessageType"] = "error";
            return RedirectToAction("PendingDeletions");
        }
    }

    /// <summary>
    /// Display history of approved and rejected deletion requests
    /// </summary>
    [HttpGet("deletion-history")]
    public async Task<IActionResult> DeletionHistory()
    {
        // Builds the same two-list model as History, but only from "Delete" requests outside
        // "InstitutionUnit".
        try
        {
            // SG permission check
            var permissionCheck = CheckSecretaryGeneralPermission();
            if (permissionCheck != null) return permissionCheck;

            // Both status lists are read in full and then filtered in memory with FindAll.
            var approvedRequests = await _changeRequest.GetByStatus("Approved");
            var rejectedRequests = await _changeRequest.GetByStatus("Rejected");

            // Filter to only deletion requests
            var approvedDeletions = approvedRequests.FindAll(cr => cr.ChangeType == "Delete" && cr.EntityType != "InstitutionUnit");
            var rejectedDeletions = rejectedRequests.FindAll(cr => cr.ChangeType == "Delete" && cr.EntityType != "InstitutionUnit");

            var viewModel = new ChangeRequestListViewModel
            {
                ApprovedRequests = new List<ChangeRequestViewModel>(),
                RejectedRequests = new List<ChangeRequestViewModel>()
            };

            foreach (var request in approvedDeletions)
            {
                string entityName = "";
                switch (request.EntityType)
                {
                    case "Practitioner":
                        // The saved original data is used first, since an approved deletion may
                        // have already removed the live record.
                        var practitioner = request.GetOriginalData<TALTETRA.Practitioner>();
                        if (practitioner != null)
                            entityName = $"{practitioner.FirstName} {practitioner.LastName}";
                        else
                        {
                            var practitionerEntity = await _practitioner.GetPractitioner(request.EntityId);
                            entityName = practitionerEntity != null ? $"{practitionerEntity.FirstName} {practitionerEntity.LastName}" : $"Practitioner #{request.EntityId}";
                        }
                        break;
                    case "Institution":
                        var institution = request.GetOriginalData<TALTETRA.Institution>();
                        // For institution deletions the stored snapshot is the main source of the
                        // name, with the live record and "Institution #id" as fallbacks.
                        if (institution != null)
                            entityName = institution.InstitutionName;
                        else
                        {
                            var institutionEntity = await _institution.GetById((int)request.EntityId);
                            entityName = institutionEntity != null ? institutionEntity.InstitutionName : $"Institution #{request.EntityId}";
                        }
                        break;
                    case "InstitutionUnit":
                        var institutionUnit = request.GetOriginalData<TALTETRA.InstitutionUnit>();
                        if (institutionUnit != null)
                            entityName = $"Unit {institutionUnit.UnitName}";
                        else
                        {
                            var institutionForUnit = await _institution.GetById((int)request.EntityId);
                            var unitSuffix = "";
                            if (!string.IsNullOrEmpty(request.ChangeDescription))
                            {
                                unitSuffix = " - " + request.ChangeDescription;
                            }
                            entityName = institutionForUnit != null ? $"Unit for {institutionForUnit.InstitutionName}{unitSuffix}" : $"Unit for Institution #{request.EntityId}{unitSuffix}";
                        }
                        break;
                }

                // ChangeType is copied here as well, which History does not do.
                viewModel.ApprovedRequests.Add(new ChangeRequestViewModel
                {
                    ChangeRequestId = request.ChangeRequestId,
                    EntityType = request.EntityType,
                    EntityId = request.EntityId,
                    EntityName = entityName,
                    ChangeDescription = request.ChangeDescription,
                    SubmissionDate = request.SubmissionDate,
                    SubmittedBy = request.SubmittedBy,
                    Status = request.Status,
                    ReviewDate = request.ReviewDate,
                    ReviewedBy = request.ReviewedBy,
                    ReviewComments = request.ReviewComments,
                    ChangeType = request.ChangeType
                });
            }

            // Rejected deletions use the same naming order: the stored snapshot is read first even
            // though the target may still exist.
            foreach (var request in rejectedDeletions)
            {
                string entityName = "";
                switch (request.EntityType)
                {
                    case "Practitioner":
                        var practitioner = request.GetOriginalData<TALTETRA.Practitioner>();
                        if (practitioner != null)
                            entityName = $"{practitioner.FirstName} {practitioner.LastName}";
                        else
                        {
                            var practitionerEntity = await _practitioner.GetPractitioner(request.EntityId);
                            entityName = practitionerEntity != null ? $"{practitionerEntity.FirstName} {practitionerEntity.LastName}" : $"Practitioner #{request.EntityId}";
                        }
                        break;
                    case "Institution":
                        var institution = request.GetOriginalData<TALTETRA.Institution>();
                        if (institution != null)
                            entityName = institution.InstitutionName;
                        else
                        {
                            var institutionEntity = await _institution.GetById((int)request.EntityId);
                            entityName = institutionEntity != null ? institutionEntity.InstitutionName : $"Institution #{request.EntityId}";
                        }
                        break;
                    case "InstitutionUnit":
                        var institutionUnit = request.GetOriginalData<TALTETRA.InstitutionUnit>();
                        if (institutionUnit != null)
                            entityName = $"Unit {institutionUnit.UnitName}";
                        else
                        {
                            var institutionForUnit = await _institution.GetById((int)request.EntityId);
                            var unitSuffix = "";
                            if (!string.IsNullOrEmpty(request.ChangeDescription))
                            {
                                unitSuffix = " - " + request.ChangeDescription;
                            }
                            entityName = institutionForUnit != null ? $"Unit for {institutionForUnit.InstitutionName}{unitSuffix}" : $"Unit for Institution #{request.EntityId}{unitSuffix}";
                        }
                        break;
                }

                viewModel.RejectedRequests.Add(new ChangeRequestViewModel
                {
                    ChangeRequestId = request.ChangeRequestId,
                    EntityType = request.EntityType,
                    EntityId = request.EntityId,
                    EntityName = entityName,
                    ChangeDescription = request.ChangeDescription,
                    SubmissionDate = request.SubmissionDate,
                    SubmittedBy = request.SubmittedBy,
                    Status = request.Status,
                    ReviewDate = request.ReviewDate,
                    ReviewedBy = request.ReviewedBy,
                    ReviewComments = request.ReviewComments,
                    ChangeType = request.ChangeType
                });
            }

            return View("~/Views/SG/ChangeRequest/DeletionHistory.cshtml", viewModel);
        }
        catch (Exception ex)
        {
            // Errors are logged, and the user is sent to the shared error page.
            _logger.LogError(ex, "ChangeRequestReviewController");
            return RedirectToAction("Error", "Home");
        }
    }

    /// <summary>
    /// Adds one row to the difference table. Null and empty values both become "(None)", so a
    /// change from null to "" counts as no change. The "Will be deleted" marker always adds a row,
    /// even when the original is also empty. Dictionary.Add throws if a field name is added twice
    /// for one request, so each field key must appear once per change type.
    /// </summary>
    private static void CompareAndAddDifference(Dictionary<string, ChangeDifference> differences, string fieldName, string displayName, string? originalValue, string? proposedValue)
    {
        // Normalising happens before both checks, so every comparison and every displayed value
        // uses "(None)" for null or "".
        var origVal = string.IsNullOrEmpty(originalValue) ? "(None)" : originalValue;
        var propVal = string.IsNullOrEmpty(proposedValue) ? "(None)" : proposedValue;
        
        // Handle delete cases where proposedValue is "Will be deleted"
        if (propVal == "Will be deleted")
        {
            differences.Add(fieldName, new ChangeDifference
            {
                FieldName = fieldName,
                DisplayName = displayName,
                OriginalValue = origVal,
                ProposedValue = propVal
            });
            return;
        }
        
        // If they're the same, don't add to differences (no change to display)
        // If they're different, always add to differences
        if (origVal != propVal)
        {
            // The comparison is ordinal and case-sensitive, and nothing is trimmed. "Ward A"
            // against "ward a" adds a row, and so does " Ward A" with a leading space against
            // "Ward A".
            differences.Add(fieldName, new ChangeDifference
            {
                FieldName = fieldName,
                DisplayName = displayName,
                OriginalValue = origVal,
                ProposedValue = propVal
            });
        }
    }
    
    /// <summary>
    /// Works like CompareAndAddDifference, but shows lookup names instead of raw ids. The raw id
    /// strings decide whether anything changed; names are looked up only when a row is added. A
    /// value that is not an integer, such as "(None)" or "Will be deleted", is shown as "(None)" or
    /// as the marker and is never looked up.
    /// </summary>
    private async Task CompareAndAddDifferenceWithName(Dictionary<string, ChangeDifference> differences, string fieldName, string displayName, string? originalId, string? proposedId, Func<int, Task<string>> getNameById)
    {
        // Only these normalised strings decide whether a row is needed, while the name lookups
        // below use the raw arguments.
        var origId = string.IsNullOrEmpty(originalId) ? "(None)" : originalId;
        var propIdVal = string.IsNullOrEmpty(proposedId) ? "(None)" : proposedId;
        
        // Handle delete cases where proposedId is "Will be deleted"
        if (propIdVal == "Will be deleted")
        {
            string origName = "(None)";
            // On delete, only the original id is resolved. The proposed side keeps the marker
            // text.
            if (int.TryParse(originalId, out int origIntId))
            {
                // A lookup that finds nothing returns the helper's "Unknown ..." text, so an id
                // with no matching record still yields a row.
                origName = await getNameById(origIntId);
            }
            differences.Add(fieldName, new ChangeDifference
            {
                FieldName = fieldName,
                DisplayName = displayName,
                OriginalValue = origName,
                ProposedValue = propIdVal
            });
            return;
        }
        
        // If they're the same, don't add to differences (no change to display)
        if (origId != propIdVal)
        {
            // Both names start as "(None)" and keep it for any side that is not an integer, such
            // as the empty original on an add.
            string origName = "(None)";
            string propName = "(None)";
            
            // For a city, an original "3" and a proposed "5" make two lookups and a row showing
            // the names of cities 3 and 5. An original null and a proposed "5" show "(None)"
            // against the name of city 5.
            if (int.TryParse(originalId, out int origIntId))
            {
                origName = await getNameById(origIntId);
            }
            
            // The lookups run one at a time, the original first.
            if (int.TryParse(proposedId, out int propIntId))
            {
                propName = await getNameById(propIntId);
            }
            
            // The row stores names only; the raw ids are not kept in the difference.
            differences.Add(fieldName, new ChangeDifference
            {
                FieldName = fieldName,
                DisplayName = displayName,
                OriginalValue = origName,
                ProposedValue = propName
            });
        }
    }
    
    /// <summary>
    /// Returns a redirect to the dashboard when the session is missing or its role is not the
    /// Secretary General role from configuration, and null when the caller may go on. Every action
    /// must return a non-null result as it is, before doing anything else.
    /// </summary>
    private IActionResult? CheckSecretaryGeneralPermission()
    {
        // Each of the two LoggedInUser reads here asks the session service again. The role id must
        // equal the configured Secretary General value exactly, so no other role passes.
        if (LoggedInUser == null || LoggedInUser.RoleId != _config.Security.Role.SecretaryGeneral)
        {
            TempData["Message"] = "You do not have permission to view this page.";
            TempData["MessageType"] = "error";
            // The redirect goes to the Dashboard's Index action, with the error message left in
            // TempData.
            return RedirectToAction("Index", "Dashboard");
        }
        return null; // No error, permission check passed
    }

    /// <summary>
    /// Read again on each use rather than cached. It throws when there is no current HttpContext,
    /// so it can only be used inside a request.
    /// </summary>
    private TALTETRA.Security.LoginSession? LoggedInUser => _user.GetUser(_httpContext.HttpContext ?? throw new InvalidOperationException("HttpContext is null"));

    // Helper methods to get names by ID for lookup tables
    private async Task<string> GetTitleNameById(int titleId)
    {
        // Uses the title service's GetById, and a null result gives "Unknown Title".
        var title = await _title.GetById(titleId);
        return title?.TitleName ?? "Unknown Title";
    }

    /// <summary>
    /// Each call fetches the whole active gender list and searches it in memory, so a row where the
    /// gender id changed makes two full list reads.
    /// </summary>
    private async Task<string> GetGenderNameById(int genderId)
    {
        // Genders are looked up from the active list only, so an inactive gender id shows as
        // "Unknown Gender".
        var genders = await _gender.GetByStatus(true);
        var gender = genders.FirstOrDefault(g => g.GenderId == genderId);
        return gender?.GenderName ?? "Unknown Gender";
    }

    private async Task<string> GetProfessionNameById(int professionId)
    {
        // Shared by practitioner professions and unit head professions.
        var profession = await _profession.GetById(professionId);
        return profession?.ProfessionName ?? "Unknown Profession";
    }

    private async Task<string> GetCityNameById(int cityId)
    {
        // Used for every city row: address updates, adds and deletes.
        var city = await _city.GetById(cityId);
        return city?.CityName ?? "Unknown City";
    }

    private async Task<string> GetStatusNameById(int statusId)
    {
        // Registration status names, used for institution updates.
        var status = await _status.GetById(statusId);
        return status?.StatusName ?? "Unknown Status";
    }

    private async Task<string> GetPractitionerStatusNameById(int statusId)
    {
        // Practitioner status names, used for practitioner updates.
        var status = await _practitionerStatus.GetById(statusId);
        return status?.StatusName ?? "Unknown Status";
    }

    private async Task<string> GetUnitSubTypeNameById(int unitSubTypeId)
    {
        // Used for unit sub types on unit adds, updates and deletes.
        var unitSubType = await _unitSubType.GetById(unitSubTypeId);
        return unitSubType?.UnitSubTypeName ?? "Unknown Unit Sub Type";
    }

    private async Task<string> GetInstitutionTypeNameById(int institutionTypeId)
    {
        // Resolves the institution type on institution updates, and a null result gives "Unknown
        // Institution Type".
        var institutionType = await _institutionType.GetById(institutionTypeId);
        return institutionType?.InstitutionTypeName ?? "Unknown Institution Type";
    }

    private async Task<string> GetInstitutionSubTypeNameById(int institutionSubTypeId)
    {
        // Only reached when a sub-type id is present, because null ids show as "(None)" without a
        // lookup.
        var institutionSubType = await _institutionSubType.GetById(institutionSubTypeId);
        return institutionSubType?.InstitutionSubTypeName ?? "Unknown Institution Sub Type";
    }

    private async Task<string> GetDesignationTypeNameById(int designationTypeId)
    {
        // Resolves the designation type on institution updates, and a null result gives "Unknown
        // Designation Type".
        var designationType = await _designationType.GetById(designationTypeId);
        return designationType?.DesignationTypeName ?? "Unknown Designation Type";
    }

    private async Task<string> GetInstitutionNatureNameById(int institutionNatureId)
    {
        // The display text is read from NatureOfInstitution, and a null result gives "Unknown
        // Institution Nature".
        var institutionNature = await _institutionNature.GetById(institutionNatureId);
        return institutionNature?.NatureOfInstitution ?? "Unknown Institution Nature";
    }
}
