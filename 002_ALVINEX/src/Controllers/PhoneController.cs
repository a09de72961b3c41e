/*
 * Handles contact phones that belong either to an institution or to a person. Most calls come as
 * posts that expect HTML or JSON back. A phone is stored as a contact phone row, plus an
 * institution or person link row; the area id or InstitutionId decides which owner applies.
 * Successful calls mostly return the "_contactphone" partial with the owner's refreshed phone
 * list. Status changes and deletion work by writing Active = false through UpdateStatus. Edits
 * made through SavePhone go through the change-request service instead of updating the phone
 * directly.
 */
using System.Text.Json;
using AutoMapper;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Config;
using TALTETRA.Dto;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SystemMessages;
namespace ALVINEX.Controllers;

[Authorize]
public class PhoneController : Controller
{

    private readonly ILoginSessionBL _user;
    private readonly IInstitutionPhoneBL _instphone;
    private readonly IPersonPhoneBL _personphone;
    private readonly IContactPhoneBL _contactphone;
    private readonly IMapper _mapper;
    private readonly IAppConfig _config;
    private readonly IHttpContextAccessor _httpContext;
    private readonly ILogger<PhoneController> _logger;
    private readonly IAuditLogBL _audit;
    private readonly IChangeRequestBL _changeRequest;
    public PhoneController(ILoginSessionBL user, IHttpContextAccessor httpContext,
     IInstitutionPhoneBL instphone, IContactPhoneBL contactphone, IPersonPhoneBL personphone,
     IAppConfig config, IMapper mapper, ILogger<PhoneController> logger, IAuditLogBL audit, IChangeRequestBL changeRequest)
    {
        _logger = logger;
        _user = user;
        _config = config;
        _contactphone = contactphone;
        _mapper = mapper;
        _instphone = instphone;
        _personphone = personphone;
        _httpContext = httpContext;
        _audit = audit;
        _changeRequest = changeRequest;
    }


    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SetStatus(int areaId, string input)
    {
        try
        {
            ContactPhoneInputDto? phone = JsonSerializer.Deserialize<ContactPhoneInputDto>(input);
            // Whatever the caller intends, this sends Active = false, and the list is re-read
            // regardless of what UpdateStatus returned. Person phones are listed when areaId
            // equals PersonAreaId; any other areaId lists institution phones.
            if (phone != null)
            {
                //set to inactive first
                bool updated = await _contactphone.UpdateStatus(new ContactPhone { Active = false, PhoneId = phone.PhoneId, UpdatedBy = LoggedInUser.EmailAddress });
                //get phones and return updated
                List<ContactPhone> phones = areaId == _config.AddressArea.PersonAreaId ? await _personphone.GetContactPhones(phone.PersonId) : await _instphone.GetContactPhones(phone.InstitutionId);
                return PartialView("_contactphone", phones);
            }
            return PartialView("_contactphone", new List<ContactPhone>());
        }
        catch (Exception ex)
        {
            _logger.LogError(Startup.EventId, ex, nameof(PhoneController));
            return PartialView("_contactphone", new List<ContactPhone>());
        }
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> DeletePhone(Guid phoneId)
    {
        try
        {
            // An empty Guid is rejected before the store is touched.
            if (phoneId == Guid.Empty)
            {
                return Json(new { Success = false, Message = "Invalid phone specified." });
            }

            var contactPhone = new ContactPhone
            {
                PhoneId = phoneId,
                UpdatedBy = LoggedInUser.EmailAddress,
                Active = false
            };

            // Delete is a status update to inactive. Failures and exceptions both return Success =
            // false with a fixed message.
            bool success = await _contactphone.UpdateStatus(contactPhone);
            return Json(new { Success = success, Message = success ? "Phone deleted successfully." : "Failed to delete phone." });
        }
        catch
        {
            return Json(new { Success = false, Message = "Unexpected error deleting phone." });
        }
    }


    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SavePractitionerPhone(int areaId, string phoneId, string input)
    {
        try
        {
            ContactPhoneInputDto? phone = JsonSerializer.Deserialize<ContactPhoneInputDto>(input);
            if (phone != null)
            {
                var contactPhone = _mapper.Map<ContactPhone>(phone);
                // An empty phoneId means create. Otherwise the value is parsed as the id of an
                // existing phone to update, and a malformed Guid lands in the catch.
                if (string.IsNullOrEmpty(phoneId))
                {
                    // The contact phone row is created first, so its id can be stamped onto the
                    // link entity. If areaId matches neither configured area, only this row is
                    // written.
                    Guid phId = await CreatePhone(contactPhone);
                    if (areaId == _config.AddressArea.InstitutionAreaId)
                    {
                        var instPhone = _mapper.Map<InstitutionPhone>(phone);
                        instPhone.PhoneId = phId;
                        await _instphone.Save(instPhone);
                    }
                    else if (areaId == _config.AddressArea.PersonAreaId)
                    {
                        var perPhone = _mapper.Map<PersonPhone>(phone);
                        perPhone.PhoneId = phId;
                        await _personphone.Save(perPhone);
                    }
                }
                else
                {
                    // The update path touches only the contact phone row and leaves the link rows
                    // as they are.
                    contactPhone.PhoneId = Guid.Parse(phoneId);
                    contactPhone.UpdatedBy = LoggedInUser.EmailAddress;
                    await _contactphone.Update(contactPhone);
                }

                //get phones and return updatd
                List<ContactPhone> phones = areaId == _config.AddressArea.PersonAreaId ? await _personphone.GetContactPhones(phone.PersonId) : await _instphone.GetContactPhones(phone.InstitutionId);
                // The refreshed list follows the same rule as SetStatus: PersonId for the person
                // area, InstitutionId for anything else.
                return PartialView("_contactphone", phones);
            }
            return PartialView("_contactphone", new List<ContactPhone>());

        }
        catch (Exception ex)
        {
            _logger.LogError(Startup.EventId, ex, nameof(PhoneController));
            // On error the caller receives JSON instead of partial HTML, so the client must handle
            // both response shapes.
            return Json(new JsonFeedback { Message = Message.ErrorMessage, Success = false });
        }
    }

    /// <summary>
    /// Stamps the current user as creator and returns whatever id the contact phone service's Save
    /// gives back.
    /// </summary>
    private async Task<Guid> CreatePhone(ContactPhone contactPhone)
    {
        {
            contactPhone.CreatedBy = LoggedInUser.EmailAddress;
            return await _contactphone.Save(contactPhone);
        }
    }




    /// <summary>
    /// No try block here, so a service failure surfaces as an unhandled exception.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetPhones(int institutionId)
    {
        List<ContactPhone> phones = await _instphone.GetContactPhones(institutionId);
        return PartialView("_ContactPhone", phones);
    }

    [HttpGet]
    public async Task<JsonResult> GetPhone(string phoneId)
    {
        try
        {
            // Guid.Parse sits inside the try, so a malformed id and a lookup failure both return
            // Success = false.
            ContactPhone phone = await _contactphone.GetById(Guid.Parse(phoneId));
            return Json(new { Success = true, Data = phone });
        }
        catch (Exception ex)
        {
            _logger.LogError(Startup.EventId, ex, nameof(PhoneController));
            return Json(new { Success = false });
        }
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SavePhone(ContactPhoneInputDto input)
    {

        try
        {
            ContactPhoneInputDto? phone = input;
            if (phone != null)
            {
                // A non-empty PhoneId sends the edit to the change-request service together with
                // the user's email. Success redirects to the institution list. Failure stores
                // UpdateFailed in TempData and falls through to the partial below.
                if (input.PhoneId != Guid.Empty) //update
                {
                    bool success = await _changeRequest.UpdateContactPhone(input, LoggedInUser.EmailAddress);
                    ModelState.AddModelError("", success ? string.Empty : Message.UpdateFailed);
                    if (success)
                    {
                        return RedirectToAction("institutionlist", "institution");
                    }
                    TempData["ErrorMessage"] = Message.UpdateFailed;
                }
                else //add
                {
                    // A new PhoneId is generated here, but the link is built from the id Save
                    // returns.
                    var contactPhone = new ContactPhone
                    {
                        PhoneId = Guid.NewGuid(),
                        PhoneTypeId = input.PhoneTypeId,
                        CountryId = input.CountryId,
                        Number = input.Number,
                        IsPrimary = input.IsPrimary,
                        Active = input.Active,
                        CreatedBy = LoggedInUser.EmailAddress,
                    };
                    Guid phoneId = await _contactphone.Save(contactPhone);
                    // InstitutionId greater than 0 selects the institution link, and anything else
                    // the person link. For example, InstitutionId 0 with PersonId 12 saves a
                    // PersonPhone for person 12.
                    if (input.InstitutionId > 0)
                        await _instphone.Save(new InstitutionPhone { PhoneId = phoneId, InstitutionId = input.InstitutionId });
                    else
                        await _personphone.Save(new PersonPhone { PhoneId = phoneId, PersonId = input.PersonId });
                }
                // The owner choice uses the same InstitutionId > 0 test as the add branch.
                return PartialView("_contactphone", input.InstitutionId > 0 ? await _instphone.GetContactPhones(input.InstitutionId) : await _personphone.GetContactPhones(input.PersonId));
            }
            return PartialView("_contactphone", new List<ContactPhone>());
        }
        catch (Exception ex)
        {
            _logger.LogError(Startup.EventId, ex, nameof(PhoneController));
            return Json(new JsonFeedback { Message = Message.ErrorMessage, Success = false });
        }
    }

    /// <summary>
    /// Records an audit entry under the entity name "ContactPhone", with only Number and IsPrimary
    /// as the data, plus the action and the current user.
    /// </summary>
    private async Task auditPhone(string primaryKey, string action, ContactPhoneInputDto contactPhone)
    {
        _logger.LogInformation("Auditing email");
        var dataObj = new { contactPhone.Number, contactPhone.IsPrimary };
        _logger.LogInformation("Saving audit for constact email " + dataObj.ToString());

        await _audit.CreateAuditLog("ContactPhone", primaryKey, dataObj, action, LoggedInUser.EmailAddress);
    }

    /// <summary>
    /// Same audit record as the overload above, built from a ContactPhone entity instead of the
    /// input DTO.
    /// </summary>
    private async Task auditPhone(string primaryKey, string action, ContactPhone contactPhone)
    {
        _logger.LogInformation("Auditing email");
        var dataObj = new { contactPhone.Number, contactPhone.IsPrimary };
        _logger.LogInformation("Saving audit for constact email " + dataObj.ToString());

        await _audit.CreateAuditLog("ContactPhone", primaryKey, dataObj, action, LoggedInUser.EmailAddress);
    }

    /// <summary>
    /// Resolved fresh on each access from the current request's HttpContext.
    /// </summary>
    private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
}
