/*
 * Runs a practitioner self-registration form. The GET action fills dropdown lists through
 * SetViewBags and shows an empty Practitioner. The POST action hands the submitted Practitioner to
 * the practitioner service's Save and picks an outcome from the number it returns: redirect to
 * "exist", redirect to "success", or show the form again through FailedRegister. Both the first
 * display and the re-display build their dropdowns with SetViewBags, so the form view always gets
 * the same set of lists.
 */
using TALTETRA;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TALTETRA.Security;
using TALTETRA.Config;
using SystemMessages;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Authorization;

namespace ALVINEX.Controllers
{
    public class RegisterController : Controller
    {
        #region Variables
        private readonly IRoleBL _role;
        private readonly ICityBL _city;
        private readonly ITitleBL _title;
        private readonly IPhoneTypeBL _phoneType;
        private readonly IEmailTypeBL _emailType;
        private readonly ICountryBL _country;
        private readonly IAddressTypeBL _addType;
        private readonly IGenderBL _gender;
        private readonly IProfessionBL _profession;
        private readonly IInstitutionBL _institution;
        private readonly IPractitionerBL _practitioner;
        private readonly IPractitionerStatusBL _status;
        private readonly IPractitionerInstitutionBL _practInst;
        private readonly ILoginSessionBL _user;
        private readonly IPersonAddressBL _address;
        private readonly IPersonEmailBL _email;
        private readonly IPersonPhoneBL _phone;
        private readonly IPersonLoginBL _login;
        private readonly IHttpContextAccessor _httpContext;
        private readonly IAppConfig _config;
        private readonly ILogger<PractitionerController> _logger;
        #endregion
        #region Constructors
        /// <summary>
        /// Receives every dependency through constructor injection and stores each one in its field
        /// as given, without checking for null.
        /// </summary>
        public RegisterController(IPractitionerBL practitioner,
                                  ILoginSessionBL user, IRoleBL role,
                                  IAppConfig config, IEmailTypeBL emailType,
                                  IPractitionerStatusBL status, IPhoneTypeBL phoneType,
                                  IInstitutionBL institution, IProfessionBL profession,
                                  ICountryBL country, ITitleBL title, IGenderBL gender,
                                  IPersonAddressBL address, IPersonEmailBL email, IPersonPhoneBL phone,
                                  ICityBL city, IAddressTypeBL addType,
                                  IPractitionerInstitutionBL practInst, IPersonLoginBL login,
                                  IHttpContextAccessor httpContext, ILogger<PractitionerController> logger)
        {
            this._user = user;
            this._role = role;
            this._title = title;
            this._email = email;
            this._config = config;
            this._status = status;
            this._city = city;
            this._logger = logger;
            this._phone = phone;
            this._gender = gender;
            this._login = login;
            this._address = address;
            this._addType = addType;
            this._country = country;
            this._emailType = emailType;
            this._phoneType = phoneType;
            this._practInst = practInst;
            this._httpContext = httpContext;
            this._practitioner = practitioner;
            this._institution = institution;
            this._profession = profession;
        }
        #endregion
        /// <summary>
        /// Loads the active entries of each lookup and puts them into ViewBag as SelectLists. Each
        /// optional id marks the preselected item in its list, and a null id leaves that list with
        /// nothing selected. Callers pass these ids so a re-shown form keeps the user's earlier
        /// choices.
        /// </summary>
        private async Task SetViewBags(int countryId, int? roleId = null, int? statusId = null, int? emailTypeId = null, int? phoneTypeId = null,
                                              int? professionId = null, int? titleId = null, int? genderId = null, string institutionId = null)
        {
            var roleList = await _role.GetByStatus(true);
            var statusList = await _status.GetByStatus(true);
            var emailTypeList = await _emailType.GetByStatus(true);
            var phoneTypeList = await _phoneType.GetByStatus(true);
            var institutionList = await _institution.GetByStatus(true);
            var professionList = await _profession.GetByStatus(true);
            var countryList = await _country.GetByStatus(true);
            var titleList = await _title.GetByStatus(true);
            var genderList = await _gender.GetByStatus(true);
            // This is the only lookup filtered by countryId. For example, countryId 5 limits the
            // city list to cities of country 5, so the city options always follow the chosen
            // country.
            var cityList = await _city.GetByCountry(countryId, true);

            var addressType = await _addType.GetByStatus(true);

            ViewBag.RoleList = new SelectList(roleList, "RoleId", "RoleName", roleId);
            ViewBag.PhoneTypeList = new SelectList(phoneTypeList, "PhoneTypeId", "PhoneTypeName", phoneTypeId);
            ViewBag.EmailTypeList = new SelectList(emailTypeList, "EmailTypeId", "EmailTypeName", emailTypeId);
            ViewBag.StatusList = new SelectList(statusList, "StatusId", "StatusName", statusId);
            ViewBag.InstitutionList = new SelectList(institutionList, "InstitutionId", "InstitutionName", institutionId);
            ViewBag.ProfessionList = new SelectList(professionList, "ProfessionId", "ProfessionName", professionId);
            ViewBag.CountryList = new SelectList(countryList, "CountryId", "CountryName", countryId);
            ViewBag.TitleList = new SelectList(titleList, "TitleId", "TitleName", titleId);
            ViewBag.GenderList = new SelectList(genderList, "GenderId", "GenderName", genderId);
            // The city and address type lists get no selected value, so they always render with
            // nothing preselected, even when the form is shown again.
            ViewBag.CityList = new SelectList(cityList, "CityId", "CityName");

            ViewBag.AddressTypeList = new SelectList(addressType, "AddressTypeId", "AddressTypeName");

            // A fixed yes/no list whose values are the strings "0" and "1", not booleans, so the
            // view posts these strings back.
            ViewBag.IsPrimary = new List<SelectListItem>()
            {
                new SelectListItem() { Text = "No", Value = "0" },
                new SelectListItem() { Text = "Yes", Value = "1" },
            };
        }
        public IActionResult Index()
        {
            return View();
        }
        /// <summary>
        /// The first display has no earlier input, so it uses the configured default country to
        /// decide which cities appear.
        /// </summary>
        public async Task<IActionResult> Register()
        {
            await SetViewBags(_config.DefaultCountryId);
            return View("register", new Practitioner());
        }
        public IActionResult Success()
        {
            return View();
        }
        public IActionResult Exist()
        {
            return View();
        }
        /// <summary>
        /// The anti-forgery attribute rejects any post without a valid token before the body runs.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Register(Practitioner input)
        {
            try
            {
                long status = await this._practitioner.Save(input);

                // Save returns -1 for an email address that is already registered, so this branch
                // sends the user to the Exist page instead of showing an error.
                if (status == -1) //Email already exists
                {
                    return RedirectToAction("exist", "register");
                }
                else
                {
                    // Any positive return value counts as success. Zero and negative values other
                    // than -1 fall through to the failure branch, so a return of 0 shows the form
                    // again.
                    if (status > 0)
                    {
                        return RedirectToAction("success", "register");
                    }
                    else
                    {
                        return await FailedRegister(input);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the application's shared event id. The page gets
                // only the general error message, not the exception details.
                this._logger.LogError(Startup.EventId, ex, "PractitionerController");
                // An empty key makes this a model-level error, so the view shows it in the
                // validation summary rather than next to a single field.
                ModelState.AddModelError("", Message.ErrorMessage);
                return await FailedRegister(input);
            }
        }

        /// <summary>
        /// Shows the register view again with the submitted model, so the fields the user already
        /// filled in keep their values.
        /// </summary>
        public async Task<IActionResult> FailedRegister(Practitioner input)
        {
            // The city list is keyed by the country of the submitted phone. Phone, Login and Email
            // are dereferenced here, so each must be non-null on the input.
            await SetViewBags(input.Phone.CountryId, input.Login.RoleId, input.StatusId, input.Email.EmailTypeId, input.Phone.PhoneTypeId, input.ProfessionId, input.TitleId, input.GenderId, input.InstitutionId);
            return View("register", input);
        }
    }
}
