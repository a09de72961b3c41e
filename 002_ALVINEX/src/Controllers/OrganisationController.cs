/*
 * Serves the pages for listing, adding and editing organisations and the addresses attached to
 * them. Organisation actions pass the bound model to the organisation service after stamping audit
 * fields with the signed-in user's email. Address actions save an address first and then write or
 * update an organisation-address link row keyed by the returned address id. Any view that shows
 * the address form needs SetViewBags called in the same request. On success the post actions
 * redirect back to the relevant list.
 */
using AutoMapper;
using TALTETRA;
using TALTETRA.Config;
using TALTETRA.Dto;
using TALTETRA.Models;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging;
using SystemMessages;
namespace ALVINEX.Controllers;

/// <summary>
/// Set at class level, so every action here requires an authenticated caller.
/// </summary>
[Authorize]

public class OrganisationController : Controller
{
    private readonly ICityBL _city;
    private readonly IMapper _mapper;
    private readonly IAppConfig _config;
    private readonly IAddressBL _address;
    private readonly IOrganisationBL _org;
    private readonly ILoginSessionBL _user;
    private readonly IAddressTypeBL _addressType;
    private readonly IOrganisationAddressBL _orgaddress;
    private readonly IHttpContextAccessor _httpContext;
    private readonly ILogger<OrganisationController> _logger;
    public OrganisationController(IOrganisationBL org, ILoginSessionBL user,
    IOrganisationAddressBL orgaddress, IAddressTypeBL addressType, ICityBL city, IAddressBL address,
    IAppConfig config, IMapper mapper, IHttpContextAccessor httpContext, ILogger<OrganisationController> logger)
    {
        _org = org;
        _user = user;
        _city = city;
        _config = config;
        _logger = logger;
        _mapper = mapper;
        _address = address;
        _orgaddress = orgaddress;
        _addressType = addressType;
        _httpContext = httpContext;
    }

    /// <summary>
    /// Loads the dropdown sources for the address form: cities for the configured default country
    /// and address types fetched with status true. The optional ids preselect the posted or stored
    /// choice. ViewBag lasts only for the current request, so every action that renders this form,
    /// including a failed post that redisplays it, must call this first.
    /// </summary>
    private async Task SetViewBags(int? cityId = null, int? addressTypeId = null)
    {
        List<City> cityList = await _city.GetByCountry(_config.DefaultCountryId, true);
        List<AddressType> addressType = await _addressType.GetByStatus(true);
        // Fixed Yes/No choices whose values are the strings "0" and "1".
        List<SelectListItem> isPrimary = new()
        {
              new(){Text="No", Value="0"},
              new(){Text="Yes",Value="1"}
        };
        ViewBag.CityList = new SelectList(cityList, "CityId", "CityName", cityId);
        ViewBag.AddressTypeList = new SelectList(addressType, "AddressTypeId", "AddressTypeName", addressTypeId);
        ViewBag.IsPrimary = isPrimary;
    }

    //org routes 

    //get org list
    [HttpGet]
    public async Task<IActionResult> OrgList()
    {
        List<Organisation> orgs = await _org.GetAll();
        return View(orgs);
    }

    //address list
    [HttpGet]
    public async Task<IActionResult> AddressList(string id)
    {
        // int.Parse throws FormatException on a non-numeric id, and nothing here catches it.
        int organisationId = int.Parse(id);
        Organisation company = await _org.GetById(organisationId);
        List<TALTETRA.Address> address = await _orgaddress.GetAll(organisationId);
        OrganisationAddressModel model = new()
        {
            Address = address,
            Company = company
        };
        return View(model);
    }
    [HttpGet]
    public async Task<IActionResult> AddAddress(string id)
    {
        // The new address form starts tied to the organisation from the route and marked active.
        int organisationId = int.Parse(id);
        await SetViewBags();
        return View(new AddressInputDto { OrganisationId = organisationId, Active = true });
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AddAddress(AddressInputDto input)
    {
        try
        {
            bool saved = false;
            // The mapped address gets the same user email as both creator and updater.
            TALTETRA.Address address = _mapper.Map<TALTETRA.Address>(input);
            address.UpdatedBy = LoggedInUser.EmailAddress;
            address.CreatedBy = LoggedInUser.EmailAddress;
            // Guid.Empty from Save is treated as failure, and the organisation link is written
            // only when a real address id came back.
            Guid addressId = await _address.Save(address);
            //check if address and orgaddress
            if (addressId != Guid.Empty)
            {
                saved = await _orgaddress.Save(new OrganisationAddress { AddressId = addressId, OrganisationId = input.OrganisationId, CreatedBy = LoggedInUser.EmailAddress, Active = true });
                ModelState.AddModelError("", saved ? string.Empty : Message.SaveFailed);
            }
            else
            {
                ModelState.AddModelError("", saved ? string.Empty : Message.SaveFailed);
            }
            //set viewbags
            if (!saved)
            {
                // Reloads the dropdowns with the user's posted city and address type selected, so
                // the redisplayed form keeps them.
                await SetViewBags(input.CityId, input.AddressTypeId);
            }
            // Success ends in a redirect to the organisation's address list, so a browser refresh
            // does not post the form again.
            return !saved ? View(input) : RedirectToAction("addresslist", "organisation", new { id = input.OrganisationId });
        }
        catch (Exception ex)
        {
            // Logs with the application's shared event id and the controller name as the message.
            _logger.LogError(Startup.EventId, ex, nameof(OrganisationController));
            ModelState.AddModelError("", Message.ErrorMessage);
            await SetViewBags(input.CityId, input.AddressTypeId);
            return View(input);
        }
    }

    [HttpGet]
    public async Task<IActionResult> EditAddress(string id, string addId)
    {
        // Both parses throw on malformed route values, and this action has no try block.
        Guid addressId = Guid.Parse(addId);
        int organisationId = int.Parse(id);
        // The stored address supplies the dropdown preselection, and OrganisationId is taken from
        // the route id.
        TALTETRA.Address address = await _address.GetById(addressId);
        AddressInputDto model = _mapper.Map<AddressInputDto>(address);
        model.OrganisationId = organisationId;
        await SetViewBags(address.CityId, address.AddressTypeId);
        return View(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> EditAddress(AddressInputDto input)
    {
        try
        {
            bool updated = false;
            TALTETRA.Address address = _mapper.Map<TALTETRA.Address>(input);
            address.UpdatedBy = LoggedInUser.EmailAddress;
            // The address row is updated first. The link update runs only if that succeeded, and
            // it writes the form's Active flag to the organisation-address link.
            bool result = await _address.Update(address);
            if (result)
            {
                updated = await _orgaddress.Update(new OrganisationAddress { AddressId = input.AddressId, OrganisationId = input.OrganisationId, Active = input.Active, UpdatedBy = LoggedInUser.EmailAddress });
                ModelState.AddModelError("", updated ? string.Empty : Message.SaveFailed);
            }
            else
            {
                ModelState.AddModelError("", updated ? string.Empty : Message.SaveFailed);
            }

            //set viewbags
            if (!updated)
            {
                await SetViewBags(input.CityId, input.AddressTypeId);
            }

            return !updated ? View(input) : RedirectToAction("addresslist", "organisation", new { id = input.OrganisationId });
        }
        catch (Exception ex)
        {
            _logger.LogError(Startup.EventId, ex, nameof(OrganisationController));
            ModelState.AddModelError("", Message.ErrorMessage);
            await SetViewBags(input.CityId, input.AddressTypeId);
            return View(input);
        }
    }
    [HttpGet]
    public IActionResult Add()
    {
        // The view name "add" is passed explicitly with an empty organisation as the model.
        return View("add", new Organisation());
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Add(Organisation input)
    {

        try
        {

            // A false result from Save is shown to the user as the AddAlreadyExist message.
            bool added = await _org.Save(SetAudit(input));
            ModelState.AddModelError("", added ? string.Empty : Message.AddAlreadyExist);
            return !added ? View(input) : RedirectToAction("orglist", "organisation");
        }
        catch (Exception ex)
        {
            _logger.LogError(Startup.EventId, ex, nameof(OrganisationController));
            ModelState.AddModelError("", Message.ErrorMessage);
            return View(input);
        }

    }

    [HttpGet]
    public async Task<IActionResult> Edit(string id)
    {
        try
        {
            int organisationId = int.Parse(id);
            Organisation organisation = await _org.GetById(organisationId);
            // An organisation whose OrganisationId is 0 or less counts as not found. For example,
            // id "7" returning an organisation with OrganisationId 0 redirects to the list.
            return organisation.OrganisationId <= 0 ? RedirectToAction("orglist", "organisation") : View(organisation);
        }
        catch (Exception ex)
        {
            _logger.LogError(Startup.EventId, ex, nameof(OrganisationController));
            ModelState.AddModelError("", Message.ErrorMessage);
            return RedirectToAction("orglist", "organisation");
        }
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Edit(Organisation input)
    {
        try
        {
            // A false result from Update is shown as the UpdateAlreadyExist message.
            bool success = await _org.Update(SetAudit(input));
            ModelState.AddModelError("", success ? string.Empty : Message.UpdateAlreadyExist);
            return !success ? View(input) : RedirectToAction("orglist", "organisation");
        }
        catch (Exception ex)
        {
            _logger.LogError(Startup.EventId, ex, nameof(OrganisationController));
            ModelState.AddModelError("", Message.ErrorMessage);
            return View(input);
        }
    }

    /// <summary>
    /// Add and Edit both use this, so both stamp the current user as CreatedBy and UpdatedBy on the
    /// same instance it returns.
    /// </summary>
    private Organisation SetAudit(Organisation input)
    {
        input.CreatedBy = LoggedInUser.EmailAddress;
        input.UpdatedBy = LoggedInUser.EmailAddress;
        return input;
    }

    /// <summary>
    /// Re-resolved on every access, so each use makes a fresh GetUser call against the current
    /// HttpContext.
    /// </summary>
    private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
}
