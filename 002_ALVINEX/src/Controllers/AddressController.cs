/*
 * Handles address actions for people and institutions, sending most changes through change
 * requests instead of editing addresses directly. SetStatus either files a pending deletion
 * request (institution area) or deactivates the address at once (other areas). SaveAddress files
 * an add or update request holding both the stored and the proposed address. Both actions then
 * re-render the "_address" partial from the current stored list, chosen by comparing areaId with
 * the configured area ids. The acting user's email comes from LoggedInUser and is stamped on
 * change requests, updates and audit entries.
 */
using System.Text.Json;
using AutoMapper;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Config;
using TALTETRA.Dto;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ALVINEX.Controllers;

[Authorize]
public class AddressController : Controller
{
    /// <summary>
    /// Address service used here for lookups by id, direct status updates, audit history and
    /// creation.
    /// </summary>
    private readonly IAddressBL _address;
    /// <summary>
    /// Supplies AddressArea.InstitutionAreaId and PersonAreaId, the only values that decide which
    /// branch and which address list an action uses.
    /// </summary>
    private readonly IAppConfig _config;
    private readonly IHttpContextAccessor _httpContext;
    private readonly ILogger<AddressController> _logger;

    private readonly ILoginSessionBL _user;
    private readonly IMapper _mapper;
    /// <summary>
    /// Returns an institution's address list, used to re-render the partial after a change.
    /// </summary>
    private readonly IInstitutionAddressBL _instaddress;
    private readonly IPersonAddressBL _personaddress;
    private readonly IUploadBL _document;
    private readonly ICityBL _city;
    private readonly IAuditLogBL _audit;
    /// <summary>
    /// Stores pending ChangeRequest records that stand in for direct address edits.
    /// </summary>
    private readonly IChangeRequestBL _changeRequest;

    public AddressController(ILoginSessionBL user, IHttpContextAccessor httpContext,
        IInstitutionAddressBL instaddress, IPersonAddressBL personaddress, IAddressBL address,
        IAppConfig config, IMapper mapper, IUploadBL document, ILogger<AddressController> logger, ICityBL city,
        IAuditLogBL audit, IChangeRequestBL changeRequest)
    {
        _logger = logger;
        _user = user;
        _config = config;
        _address = address;
        _mapper = mapper;
        _document = document;
        _instaddress = instaddress;
        _personaddress = personaddress;
        _httpContext = httpContext;
        _city = city;
        _audit = audit;
        _changeRequest = changeRequest;
    }

    /// <summary>
    /// input is a JSON AddressInputDto; areaId selects the institution or other path. A JSON "null"
    /// deserializes to null and gets the failure JSON.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> SetStatus(int areaId, string input)
    {
        try
        {
            var address = JsonSerializer.Deserialize<AddressInputDto>(input);
            if (address != null)
            {
                // Get address before update for audit purposes
                var dbAddress = await _address.GetById(address.AddressId);
                
                List<Address> allAddress;
                // Institution addresses are not deactivated here: a Pending request carries a
                // serialized snapshot of the stored address, and the address stays active until
                // the request is processed.
                if (areaId == _config.AddressArea.InstitutionAreaId)
                {
                    // Create a change request instead of directly updating
                    string changeDescription = $"Request to delete address: {dbAddress.AddressLine1}";
                    var changeRequest = new ChangeRequest
                    {
                        EntityType = "Institution",
                        EntityId = address.InstitutionId,
                        ChangeType = "DeleteAddress",
                        SubmittedBy = LoggedInUser.EmailAddress,
                        CreatedBy = LoggedInUser.EmailAddress,
                        ChangeDescription = changeDescription,
                        Status = "Pending",
                        SubmissionDate = DateTime.Now,
                        OriginalData = JsonSerializer.Serialize(dbAddress)
                    };
                    
                    // The request is saved before the audit entry, so a failure while saving means
                    // no audit entry is written.
                    await _changeRequest.Save(changeRequest);
                    
                    // Audit the change request creation
                    await _audit.CreateAuditLog("ChangeRequest", address.InstitutionId.ToString(), 
                        new { Action = "DeleteAddress", EntityId = address.AddressId, Description = changeDescription }, 
                        "CREATE", LoggedInUser.EmailAddress);
                        
                    // Show success message
                    TempData["Message"] = "Change request submitted. The address will be deleted once approved.";
                    // TempData persists into the next request, so the message can be shown after
                    // the partial refresh.
                    TempData["MessageType"] = "info";
                }
                else
                {
                    // For other areas, deactivate the address directly
                    var result = await _address.UpdateStatus(new Address()
                    {
                        Active = false,
                        AddressId = address.AddressId,
                        UpdatedBy = LoggedInUser.EmailAddress
                    });
                    
                    // PersonId is compared as the string "0". For example, PersonId 0 becomes "0"
                    // and no audit is written, while 42 becomes "42" and is used as the audit key.
                    var personId = address.PersonId.ToString();
                    if (personId != "0")
                    {
                        await auditAddress(personId, "DELETE", dbAddress);
                    }
                }

                // This test uses PersonAreaId, but the branch above uses InstitutionAreaId, so an
                // areaId matching neither is deactivated directly and then lists the institution's
                // addresses.
                if (areaId == _config.AddressArea.PersonAreaId)
                    allAddress = await _personaddress.GetAddress(address.PersonId);
                else
                    allAddress = await _instaddress.GetAddress(address.InstitutionId);

                return PartialView("_address", allAddress);
            }

            return Json(new { success = false });
        }
        catch (Exception ex)
        {
            // Any exception, including malformed JSON, gets the same failure JSON as a null input.
            _logger.LogError(AppLogging.ErrorTemplate, ex, "AddressController");
            return Json(new { success = false });
        }
    }

    /// <summary>
    /// Stamps CreatedBy from the current session and returns the Guid that the address service's
    /// Save returns.
    /// </summary>
    private async Task<Guid> CreateAddress(Address address)
    {
        address.CreatedBy = LoggedInUser.EmailAddress;
        return await _address.Save(address);
    }

    [HttpGet]
    public async Task<JsonResult> GetAddress(string addressId)
    {
        try
        {
            // A malformed id makes Guid.Parse throw; the catch turns that into success = false.
            var address = await _address.GetById(Guid.Parse(addressId));
            return Json(new { success = true, data = address });
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "AddressController");
            return Json(new { success = false });
        }
    }

    [HttpGet]
    public async Task<IActionResult> GetAddressAudit(string addressId)
    {
        var audits = await _address.GetAuditById(Guid.Parse(addressId));
        // A null audit result becomes a 404 before any view is rendered.
        if (audits == null) return NotFound();
        try
        {
            return PartialView("_AuditAddress", audits);
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "AddressController");
            return NotFound();
        }
    }

    /// <summary>
    /// An empty addressId means an add request; any other value is parsed as the Guid of the
    /// address to update.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> SaveAddress(int areaId, string addressId, string input)
    {
        try
        {
            var inputAddress = JsonSerializer.Deserialize<AddressInputDto>(input);
            if (inputAddress != null)
            {
                // Create a change request instead of directly modifying the database
                string entityType = areaId == _config.AddressArea.InstitutionAreaId ? "Institution" : "Practitioner";
                // Institution area yields ("Institution", InstitutionId); any other areaId yields
                // ("Practitioner", PersonId). For example, PersonId 7 in the person area files
                // against Practitioner 7.
                int entityId = areaId == _config.AddressArea.InstitutionAreaId ? inputAddress.InstitutionId : inputAddress.PersonId;
                
                string changeType = string.IsNullOrEmpty(addressId) ? "AddAddress" : "UpdateAddress";
                string changeDescription = string.IsNullOrEmpty(addressId) 
                    ? $"Request to add new address: {inputAddress.AddressLine1}"
                    : $"Request to update address: {inputAddress.AddressLine1}";
                
                var changeRequest = new ChangeRequest
                {
                    EntityType = entityType,
                    EntityId = entityId,
                    ChangeType = changeType,
                    SubmittedBy = LoggedInUser.EmailAddress,
                    CreatedBy = LoggedInUser.EmailAddress,
                    ChangeDescription = changeDescription,
                    Status = "Pending",
                    SubmissionDate = DateTime.Now
                };
                
                // For update requests, store the original address data
                if (!string.IsNullOrEmpty(addressId))
                {
                    // The stored address is snapshotted as original data. The DTO's AddressId is
                    // then overwritten with the stored id so the proposal points at the existing
                    // record.
                    var existingAddress = await _address.GetById(Guid.Parse(addressId));
                    changeRequest.SetOriginalData(existingAddress);
                    
                    // Ensure the AddressId is set for approval process
                    inputAddress.AddressId = existingAddress.AddressId;
                }
                
                // Store the proposed changes (will be either add or update depending on addressId)
                changeRequest.SetProposedData(inputAddress);
                
                // No address row is written here; only the request and its audit entry are saved.
                await _changeRequest.Save(changeRequest);
                
                // Audit the change request creation
                await _audit.CreateAuditLog("ChangeRequest", entityId.ToString(), 
                    new { Action = changeType, EntityId = addressId, Description = changeDescription }, 
                    "CREATE", LoggedInUser.EmailAddress);
                    
                // Notify user request is pending approval
                string action = string.IsNullOrEmpty(addressId) ? "added" : "updated";
                TempData["Message"] = $"Change request submitted. The address will be {action} once approved.";
                TempData["MessageType"] = "info";
                
                // Return the current list of addresses without the pending change
                List<Address> allAddress;
                // The pending change is not in this list, so the partial still shows the address
                // as it was.
                if (areaId == _config.AddressArea.PersonAreaId)
                    allAddress = await _personaddress.GetAddress(inputAddress.PersonId);
                else
                    allAddress = await _instaddress.GetAddress(inputAddress.InstitutionId);

                return PartialView("_address", allAddress);
            }

            // A null input renders an empty partial, unlike SetStatus, which returns JSON.
            return PartialView("_address", new List<Address>());
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "AddressController");
            // Errors return JsonFeedback instead of the partial, so the caller must handle both
            // response shapes.
            return Json(new JsonFeedback { Message = SystemMessages.Message.ErrorMessage, Success = false });
        }
    }


    /// <summary>
    /// Audits a flattened snapshot: four address lines, postal code and resolved city name. Only
    /// SetStatus's direct-deactivation path calls it, passing "DELETE".
    /// </summary>
    private async Task auditAddress(string primaryKey, string action, Address address)
    {
        _logger.LogInformation($"Auditing address");
        string line1 = address.AddressLine1;
        string line2 = address.AddressLine2;
        string line3 = address.AddressLine3;
        string line4 = address.AddressLine4;
        string postal = address.PostalCode;
        // The city lookup runs only when CityId has a value, because the int cast needs it; a null
        // CityId gives an empty city name.
        var city = address.CityId==null ? string.Empty : (await _city.GetById((int)address.CityId)).CityName;

        var model = new
        {
            address1 = line1,
            address2 = line2,
            address3 = line3,
            address4 = line4,
            postalCode = postal,
            cityName = city
        };
        // An anonymous type's ToString prints its property names and values, so the full snapshot
        // appears in the log.
        _logger.LogInformation($"Saving audit for address {model.ToString()}");
        await _audit.CreateAuditLog("Address", primaryKey, model, action, LoggedInUser.EmailAddress);
    }

    /// <summary>
    /// Resolved again on every access from the current HttpContext; it is not cached across the
    /// several uses in one action.
    /// </summary>
    private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
}
