/*
 * Serves the practitioner pages of the app: listing, registering, opening, editing and
 * deactivating practitioner records through injected business-logic services. Each action that
 * needs the current user resolves it through LoggedInUser. Role ids from configuration decide
 * whether that user sees only their own records or all of them. Both registration paths, the form
 * post Add and the JSON post Save, reject an email already held by any contact before calling the
 * practitioner service. Edits are not written directly: Update files a pending change request
 * holding the original and proposed data, plus an audit entry, while SetViewBags fills the
 * dropdowns of the add and edit views.
 */
using ALVINEX.Models;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Config;
using TALTETRA.Dto;
using TALTETRA.Models;
using TALTETRA.Security;
using MailCommunication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SystemMessages;
using System.Text;

namespace ALVINEX.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user; LoggedInUser and the role checks read that user's
    /// session from the current HTTP context.
    /// </summary>
    [Authorize]
    public class PractitionerController : Controller
    {
        private readonly IPractitionerBL _practitioner;
        private readonly ILoginSessionBL _user;
        private readonly IRoleBL _role;
        private readonly IAppConfig _config;
        private readonly IEmailTypeBL _emailType;
        private readonly IPractitionerStatusBL _status;
        private readonly IPhoneTypeBL _phoneType;
        private readonly IInstitutionBL _institution;
        private readonly IProfessionBL _profession;
        private readonly ICountryBL _country;
        private readonly ICityBL _city;
        private readonly ITitleBL _title;
        private readonly IGenderBL _gender;
        private readonly IPersonAddressBL _address;
        private readonly IAddressTypeBL _addType;
        /// <summary>
        /// Used by Edit to load the contact emails of one person.
        /// </summary>
        private readonly IPersonEmailBL _email;
        private readonly IPersonPhoneBL _phone;
        private readonly IPersonLoginBL _login;
        private readonly IPersonBL _person;
        /// <summary>
        /// Used by Add and Save for the duplicate check, which loads every contact email in the
        /// system.
        /// </summary>
        private readonly IPersonEmailBL _personemail;
        private readonly IMailService _mail;
        private bool emailSent;
        /// <summary>
        /// LoggedInUser passes this accessor's HttpContext to the session service to resolve the
        /// current user.
        /// </summary>
        private readonly IHttpContextAccessor _httpContext;
        private readonly IPractitionerInstitutionBL _practInst;
        private readonly ILogger<PractitionerController> _logger;
        /// <summary>
        /// Receives audit entries for creations, deletions and submitted change requests.
        /// </summary>
        private readonly IAuditLogBL _audit;
        /// <summary>
        /// Stores the pending edits from Update instead of changing the practitioner record.
        /// </summary>
        private readonly IChangeRequestBL _changeRequest;
        /// <summary>
        /// Only stores the injected services; no service is called here, so construction does no
        /// I/O.
        /// </summary>
        public PractitionerController(IPractitionerBL practitioner, ILoginSessionBL user, IRoleBL role,
            IAppConfig config, IEmailTypeBL emailType, IPractitionerStatusBL status, IPhoneTypeBL phoneType,
            IInstitutionBL institution, IProfessionBL profession, ICountryBL country, ITitleBL title,
            IGenderBL gender, IPersonAddressBL address, IPersonEmailBL email, IPersonPhoneBL phone,
            IPersonBL person, IPersonEmailBL personemail, ICityBL city, IAddressTypeBL addType,
            IPractitionerInstitutionBL practInst, IPersonLoginBL login, IHttpContextAccessor httpContext,
            IMailService mail, ILogger<PractitionerController> logger, IAuditLogBL audit, IChangeRequestBL changeRequest)
        {
            _user = user;
            _role = role;
            _title = title;
            _email = email;
            _config = config;
            _status = status;
            _city = city;
            _logger = logger;
            _phone = phone;
            _gender = gender;
            _login = login;
            _address = address;
            _addType = addType;
            _country = country;
            _emailType = emailType;
            _phoneType = phoneType;
            _person = person;
            _personemail = personemail;
            _practInst = practInst;
            _httpContext = httpContext;
            _practitioner = practitioner;
            _institution = institution;
            _profession = profession;
            _mail = mail;
            emailSent = false;
            _audit = audit;
            _changeRequest = changeRequest;
        }

        /// <summary>
        /// Loads each active lookup list with GetByStatus(true) and the active cities of countryId,
        /// then wraps each in a SelectList whose selected value is the matching optional id. The
        /// awaits run one after another. A null id leaves that dropdown with nothing selected. The
        /// city and address-type lists never get a preselected value.
        /// </summary>
        private async Task SetViewBags(int countryId, int? roleId = null, int? statusId = null, int? emailTypeId = null,
            int? phoneTypeId = null, int? professionId = null, int? titleId = null, int? genderId = null, string? institutionId = null)
        {
            List<Role> roleList = await _role.GetByStatus(true);
            List<PractitionerStatus> statusList = await _status.GetByStatus(true);
            List<EmailType> emailTypeList = await _emailType.GetByStatus(true);
            List<PhoneType> phoneTypeList = await _phoneType.GetByStatus(true);
            List<Institution> institutionList = await _institution.GetByStatus(true);
            List<Profession> professionList = await _profession.GetByStatus(true);
            List<Country> countryList = await _country.GetByStatus(true);
            List<Title> titleList = await _title.GetByStatus(true);
            List<Gender> genderList = await _gender.GetByStatus(true);
            // Cities depend on the country, so this list follows countryId: Add and Edit pass the
            // configured default country, and FailedForm passes the posted phone's country.
            List<City> cityList = await _city.GetByCountry(countryId, true);
            List<AddressType> addTypeList = await _addType.GetByStatus(true);
            ViewBag.RoleList = new SelectList(roleList, "RoleId", "RoleName", roleId);
            ViewBag.PhoneTypeList = new SelectList(phoneTypeList, "PhoneTypeId", "PhoneTypeName", phoneTypeId);
            ViewBag.EmailTypeList = new SelectList(emailTypeList, "EmailTypeId", "EmailTypeName", emailTypeId);
            ViewBag.StatusList = new SelectList(statusList, "StatusId", "StatusName", statusId);
            // The institution id is a string because Add keeps the chosen institutions in
            // InstitutionId as one comma-joined value, and FailedForm passes that value back here.
            ViewBag.InstitutionList = new SelectList(institutionList, "InstitutionId", "DisplayNames", institutionId);
            ViewBag.ProfessionList = new SelectList(professionList, "ProfessionId", "ProfessionName", professionId);
            ViewBag.CountryList = new SelectList(countryList, "CountryId", "CountryName", countryId);
            ViewBag.TitleList = new SelectList(titleList, "TitleId", "TitleName", titleId);
            ViewBag.GenderList = new SelectList(genderList, "GenderId", "GenderName", genderId);
            ViewBag.CityList = new SelectList(cityList, "CityId", "CityName");
            ViewBag.AddressTypeList = new SelectList(addTypeList, "AddressTypeId", "AddressTypeName");
            // A fixed No/Yes choice whose values are the strings "0" and "1" rather than booleans.
            ViewBag.IsPrimary = new List<SelectListItem> {
                new SelectListItem() { Text = "No", Value = "0"},
                new SelectListItem() { Text = "Yes", Value = "1" }
            };
        }

        /// <summary>
        /// True when the current user's role id equals the configured practitioner role; such users
        /// are limited to their own records in the list, Edit and Update.
        /// </summary>
        private bool IsPractitioner => _config.Security.Role.Practitioner == LoggedInUser.RoleId;

        private void SetViewBag()
        {
            // The views read IsAdmin, which compares the user's role id with the configured
            // administrator role; PractitionerList and Edit set it.
            ViewBag.IsAdmin = _config.Security.Role.Administrator == LoggedInUser.RoleId;
        }

        [HttpGet]
        public IActionResult PractitionerList()
        {
            SetViewBag();
            // Returns only the page shell; its rows are fetched afterwards from
            // GetPractitionerList.
            return View();
        }

        [HttpGet]
        public async Task<IActionResult> GetPractitionerList(DataTablesRequest request)
        {
            // DataTables endpoint: practitioner users get only the records tied to their person
            // id, and every other role gets the paged, searched and sorted full list.
            if (IsPractitioner) return await GetPractitionerListForLoggedInUser(request);

            return await GetAllPractitionerList(request);
        }

        private async Task<IActionResult> GetPractitionerListForLoggedInUser(DataTablesRequest request)
        {
            // Use PersonId from logged-in user to get their practitioner list
            List<Practitioner> practList = await _practitioner.GetPractitionerList(LoggedInUser.PersonId);

            // Each row carries an HTML Manage link to Edit, with pId set to the person id and
            // pracId to the practitioner id. It also reads display names through the Title, Trade
            // and Status navigations, so a null one throws here.
            var practModelListResult = practList.Select(item => new {
                link = $"<a href='{Url.Action("edit", "practitioner", new { pId = item.PersonId, pracId = item.PractitionerId })}' class='btn btn-info btn-xs edit'><i class='fa fa-edit'></i> Manage</a>",
                title = item.Title.TitleName,
                firstName = item.FirstName,
                middleName = item.MiddleName,
                lastName = item.LastName,
                pracNo = item.PracticeNumber,
                designation = item.Trade.ProfessionName,
                status = item.Status.StatusName
            }).ToList();

            // Both totals are the count of the full list, and draw is echoed back so DataTables
            // can match this response to its request.
            return Json(new
            {
                draw = request.Draw,
                recordsTotal = practList.Count(),
                recordsFiltered = practList.Count(),
                data = practModelListResult
            });
        }

        private async Task<IActionResult> GetAllPractitionerList(DataTablesRequest request)
        {
            // Paging, search and sort go to the service, which returns one page together with the
            // total and filtered counts that DataTables needs for its pager.
            var (practList, recordsTotal, recordsFiltered) = await _practitioner.GetAllPractitioners(
                request.PageNumber, request.PageSize, request.SearchTerm, request.SortColumn, request.SortOrder);

            var practModelListResult = practList.Select(item => new {
                link = $"<a href='{Url.Action("edit", "practitioner", new { pId = item.PersonId, pracId = item.PractitionerId })}' class='btn btn-info btn-xs edit'><i class='fa fa-edit'></i> Manage</a>",
                title = item.Title.TitleName,
                firstName = item.FirstName,
                middleName = item.MiddleName,
                lastName = item.LastName,
                pracNo = item.PracticeNumber,
                designation = item.Trade.ProfessionName,
                status = item.Status.StatusName
            }).ToList();

            return Json(new
            {
                draw = request.Draw,
                recordsTotal,
                recordsFiltered,
                data = practModelListResult
            });
        }

        [HttpGet]
        public async Task<IActionResult> Add()
        {
            // Default to Practitioner role for new registrations
            int practitionerRoleId = _config.Security.Role.Practitioner;
            // Shows an empty registration form with the practitioner role preselected and the
            // cities of the configured default country.
            await SetViewBags(_config.DefaultCountryId, roleId: practitionerRoleId);
            Practitioner model = new Practitioner();
            return View("add", model);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(Practitioner input)
        {
            try
            {
                if (input.InstitutionList != null)
                {
                    // The multi-select ids are flattened into one comma-separated string, e.g.
                    // ["3","7"] becomes "3,7", and stored on InstitutionId.
                    var institutions = string.Join<string>(',', input.InstitutionList);
                    input.InstitutionId = institutions;
                }
                var email = await _personemail.GetAllContactEmails();
                var emailExists = email.Any(e => e.EmailAddress == input.Email.EmailAddress);
                if (emailExists)
                {
                    ModelState.AddModelError("Email.EmailAddress",
                        "This email address already exists in the system.");
                    return await FailedForm(input);
                }

                // SetAudit stamps the current user as creator and updater. A result of zero or
                // less counts as a failed save and re-shows the form without sending mail.
                long result = await _practitioner.Save(SetAudit(input));
                if (result <= 0) return await FailedForm(input);
                // The registration mail goes to the new practitioner's address, with the first and
                // last name as display name.
                List<MailAddress> mailAddresses = new()
                {
                    new MailAddress()
                    {
                        EmailAddress = input.Email.EmailAddress,
                        DisplayName = $"{input.FirstName + " " + input.LastName}"
                    }
                };
                // The template key is the one configured as InstitutionRegistration, and the first
                // and last names are its data values, in that order.
                var mailId = _config.MailKey.InstitutionRegistration;
                object[] parameters = new object[] { input.FirstName, input.LastName };
                MailRequest mailRequest = new()
                {
                    MailId = mailId,
                    ToEmail = mailAddresses,
                    Data = parameters,
                };

                MailResponse response = await _mail.SendEmail(mailRequest);
                // The redirect does not depend on the mail response.
                return RedirectToAction("practitionerlist", "practitioner");
            }
            catch (Exception ex)
            {
                // Any exception is logged and the form is shown again with a generic error,
                // keeping the posted values.
                _logger.LogError(Startup.EventId, ex, nameof(PractitionerController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return await FailedForm(input);
            }
        }

        public async Task<IActionResult> FailedForm(Practitioner input)
        {
            // Rebuilds the dropdowns with the user's previous choices selected and re-renders the
            // add view with the posted model, so entered values survive a failed post. It reads
            // Phone, Login and Email from the input, so each must be non-null or this line throws.
            await SetViewBags(input.Phone.CountryId, input.Login.RoleId, input.StatusId, input.Email.EmailTypeId,
                input.Phone.PhoneTypeId, input.ProfessionId,
                input.TitleId, input.GenderId, input.InstitutionId);
            return View("add", input);
        }



        [HttpGet]
        public async Task<IActionResult> Edit(long pId, long pracId)
        {
            try
            {
                // A practitioner user is sent back to the list unless both route ids equal their
                // own person id; other roles may open any record.
                if (IsPractitioner && (pracId != LoggedInUser.PersonId || pId != LoggedInUser.PersonId)) return RedirectToAction("practitionerlist", "practitioner");
                // The practitioner is looked up by pracId, while the address, email, phone and
                // institution lists are looked up by pId. Both ids must therefore belong to the
                // same person for the page to agree with itself.
                Practitioner practitioner = await _practitioner.GetPractitioner(pracId);
                List<Address> address = await _address.GetAddress(pId);
                List<ContactEmail> email = await _email.GetContactEmails(pId);
                List<ContactPhone> phone = await _phone.GetContactPhones(pId);
                List<PractitionerInstitution> practInst = await _practInst.GetInstitutions(pId);
                PractitionerModel model = new()
                {
                    Address = address,
                    Phone = phone,
                    Email = email,
                    Practitioner = practitioner,
                    PracInst = practInst
                };

                var genderId = practitioner.GenderId;
                var titleId = practitioner.TitleId;
                var professionId = practitioner.ProfessionId;
                var statusId = practitioner.StatusId;
                // Only status, profession, title and gender are preselected; role, email type and
                // phone type stay unselected.
                await SetViewBags(_config.DefaultCountryId, null, statusId, null, null, professionId, titleId, genderId);
                SetViewBag();
                // A record with a non-positive id counts as not found and redirects to the list.
                // If the lookup returns null instead, the id reads above throw and the catch also
                // redirects.
                if (practitioner.PractitionerId <= 0) return RedirectToAction("practitionerlist", "practitioner");

                return View("edit", model);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(PractitionerController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("practitionerlist", "practitioner");
            }
        }

        [HttpPost]
        public async Task<JsonResult> Update(string input)
        {
            try
            {
                Practitioner? practitioner = JsonConvert.DeserializeObject<Practitioner>(input);
                // Practitioner users may only submit for the record whose PractitionerId equals
                // their person id. A null or refused payload returns InvalidInformation without
                // touching storage.
                if (practitioner != null && (!IsPractitioner || practitioner.PractitionerId == LoggedInUser.PersonId))
                {
                    // Fetch original data before creating change request
                    var original = await _practitioner.GetPractitioner(practitioner.PractitionerId);

                    // Build a description of what changed
                    var changedFields = new StringBuilder();
                    // Builds a summary of the changed core fields by plain inequality, e.g. a new
                    // last name plus a new gender gives "Name changed. Gender changed. ". Fields
                    // not compared here add no text, so a change only to them gets the generic
                    // description below.
                    if (original.FirstName != practitioner.FirstName || original.LastName != practitioner.LastName)
                        changedFields.Append("Name changed. ");
                    if (original.MiddleName != practitioner.MiddleName)
                        changedFields.Append("Middle name changed. ");
                    if (original.TitleId != practitioner.TitleId)
                        changedFields.Append("Title changed. ");
                    if (original.ProfessionId != practitioner.ProfessionId)
                        changedFields.Append("Profession changed. ");
                    if (original.DateOfBirth != practitioner.DateOfBirth)
                        changedFields.Append("Date of birth changed. ");
                    if (original.GenderId != practitioner.GenderId)
                        changedFields.Append("Gender changed. ");

                    string changeDescription = changedFields.ToString();
                    if (string.IsNullOrEmpty(changeDescription))
                        changeDescription = "Practitioner details updated";

                    // Create change request with original and proposed data
                    var changeRequest = new ChangeRequest
                    {
                        EntityType = "Practitioner",
                        EntityId = practitioner.PractitionerId,
                        ChangeType = "Update",
                        SubmittedBy = LoggedInUser.EmailAddress,
                        CreatedBy = LoggedInUser.EmailAddress,
                        ChangeDescription = changeDescription,
                        Status = "Pending",
                        SubmissionDate = DateTime.Now,
                        OriginalData = JsonConvert.SerializeObject(original),
                        ProposedData = JsonConvert.SerializeObject(SetAudit(practitioner))
                    };

                    // Save change request (pending approval)
                    var changeRequestId = await _changeRequest.Save(changeRequest);

                    // Add audit to track who made the change and what was changed
                    await _audit.CreateAuditLog(
                        "ChangeRequest",
                        practitioner.PractitionerId.ToString(),
                        new { Action = "Update", ChangeDescription = changeDescription },
                        "CREATE",
                        LoggedInUser.EmailAddress);

                    // Success here means the request was recorded as pending, not that the
                    // practitioner record changed.
                    return Json(new JsonFeedback
                    {
                        Message = "Your changes have been submitted for approval.",
                        Success = true
                    });
                }

                return Json(new JsonFeedback
                {
                    Message = Message.InvalidInformation,
                    Success = false
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(PractitionerController));
                return Json(new JsonFeedback
                {
                    Message = Message.ErrorMessage,
                    Success = false
                });
            }
        }

        [HttpPost]
        public async Task<IActionResult> Save(string input)
        {
            try
            {
                // JSON variant of registration: rejects a known email, forces the practitioner
                // role, generates a random password of the configured minimum length, stamps the
                // user, saves and audits the creation.
                Practitioner? practitioner = JsonConvert.DeserializeObject<Practitioner>(input);
                if (practitioner != null)
                {
                    var email = await _personemail.GetAllContactEmails();
                    // Same exact, case-sensitive comparison as in Add. A null Email throws and
                    // ends in the generic error response.
                    var emailExists = email.Any(e => e.EmailAddress == practitioner.Email.EmailAddress);
                    if (emailExists)
                    {
                        return Json(new JsonFeedback
                        {
                            Message = "Email address already exists in the system.",
                            Success = false
                        });
                    }

                    // string.Join throws if InstitutionList is null, and the catch turns that into
                    // the generic error response.
                    var instList = string.Join(",", practitioner.InstitutionList);
                    int passwordSize = _config.Security.MinimumPasswordSize;
                    practitioner.Login.RoleId = _config.Security.Role.Practitioner;
                    // The generated password is set on the login before saving; this method
                    // neither returns it nor mails it.
                    practitioner.Login.Password = _login.GenerateRandomString(passwordSize);
                    practitioner.CreatedBy = LoggedInUser.EmailAddress;
                    practitioner.UpdatedBy = LoggedInUser.EmailAddress;
                    practitioner.InstitutionId = instList;
                    var result = await _practitioner.Save(practitioner);

                    // Log practitioner creation
                    practitioner.PractitionerId = result;
                    // The id returned by Save is copied onto the model so auditPractitioner can
                    // reload the stored record. This runs before result is checked, and an entry
                    // is written only when that lookup returns a record.
                    await auditPractitioner(practitioner.PractitionerId.ToString(), "CREATE", practitioner);

                    // ReferenceId carries the new id as text, and a positive id decides both
                    // Success and the message.
                    return Json(new JsonFeedback
                    {
                        ReferenceId = result.ToString(),
                        Message = result > 0 ? Message.SaveSuccessful : Message.SaveFailed,
                        Success = result > 0
                    });
                }

                return Json(new JsonFeedback
                {
                    Message = Message.InvalidInformation,
                    Success = false
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(PractitionerController));
                return Json(new JsonFeedback
                {
                    Message = Message.ErrorMessage,
                    Success = false
                });
            }
        }

        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                // A non-numeric id makes int.Parse throw, and an out-of-range one throws an
                // OverflowException; both redirect to the list.
                var practId = int.Parse(id);
                var practModel = await _practitioner.GetPractitioner(practId);
                return View(practModel);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(PractitionerController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("practitionerlist", "practitioner");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(Practitioner input)
        {
            try
            {
                // The posted model, stamped by SetAudit, goes to the service's Update rather than
                // to a delete call. A false result re-shows the confirmation view and true returns
                // to the list.
                Practitioner practitioner = SetAudit(input);
                var result = await _practitioner.Update(practitioner);

                // Log practitioner deletion/deactivation
                await auditPractitioner(input.PractitionerId.ToString(), "DELETE", input);

                return !result ? View(input) : RedirectToAction("practitionerlist", "practitioner");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(PractitionerController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        private Practitioner SetAudit(Practitioner input)
        {
            // Overwrites both CreatedBy and UpdatedBy with the current user's email on the same
            // instance it returns, so callers get back their own object, modified.
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }

        /// <summary>
        /// Logs practitioner audit information
        /// </summary>
        private async Task auditPractitioner(string primaryKey, string action, Practitioner practitioner)
        {
            // Reloads the stored record instead of using the passed model, so the entry reflects
            // what the service holds. The null-conditional reads turn a missing profession,
            // status, title, gender or race into a null name instead of an exception.
            var practitionerData = await _practitioner.GetPractitioner(practitioner.PractitionerId);
            if (practitionerData != null)
            {
                var primitiveData = new
                {
                    practitionerData.PracticeNumber,
                    practitionerData.PracticeStartDate,
                    ProfessionName = practitionerData.Trade?.ProfessionName,
                    StatusName = practitionerData.Status?.StatusName,
                    Title = practitionerData.Title?.TitleName,
                    practitionerData.FirstName,
                    practitionerData.MiddleName,
                    practitionerData.LastName,
                    GenderName = practitionerData.Gender?.GenderName,
                    practitionerData.DateOfBirth,
                    RaceName = practitionerData.Race?.RaceName
                };
                // The entry is written under the entity name "Practitioner", with the caller's key
                // and action and the current user's email.
                await _audit.CreateAuditLog("Practitioner", primaryKey, primitiveData, action, LoggedInUser.EmailAddress);
            }
        }

        /// <summary>
        /// Resolved afresh on every access, so a method that reads it several times calls the
        /// session service each time.
        /// </summary>
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
    }
}
