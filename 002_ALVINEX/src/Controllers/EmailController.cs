/*
 * Manages contact email addresses tied to institutions and persons and returns JSON or a
 * re-rendered "_contactemail" partial for AJAX callers. New addresses go through CreateEmail,
 * which stamps the creator and returns the new Guid. That Guid is then written into an institution
 * or person link record, so the contact row must exist before the link is saved. The controller
 * treats changes to existing addresses in three ways. SaveEmail files a change request, and
 * ChangePractitionerEmail stores a token and mails a verification link to the new address.
 * ChangeEmail updates the row directly. Deletes clear the Active flag rather than removing rows.
 * Every action reads the current user through LoggedInUser to fill its audit fields.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Http;
using System.Text.Json;
using TALTETRA;
using TALTETRA.Security;
using System.Data;
using ClosedXML.Excel;
using AutoMapper;
using TALTETRA.Dto;
using TALTETRA.Common;
using Microsoft.Extensions.Configuration;
using MailCommunication;
using TALTETRA.Config;


namespace ALVINEX.Controllers;
    /// <summary>
    /// Each dependency below is a business-layer or infrastructure service supplied by dependency
    /// injection. The controller keeps no state of its own between requests.
    /// </summary>
    [Authorize]
    public class EmailController : Controller
    {
        private readonly ILoginSessionBL _user;
        private readonly IInstitutionEmailBL _instemail;
        private readonly IPersonLoginBL _login;
        private readonly IContactEmailBL _email;
        private readonly IMapper _mapper;
        private readonly IAppConfig _config;
        private readonly IPersonEmailBL _personemail;
        private readonly IMailService _mail;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<EmailController> _logger;
        private readonly IEmailTypeBL _emailType;
        private readonly IAuditLogBL _audit;
        private readonly IChangeRequestBL _changeRequest;
        public EmailController(ILoginSessionBL user, 
            IHttpContextAccessor httpContext, 
            IInstitutionEmailBL instemail, 
             IPersonLoginBL login,
            IContactEmailBL email, 
            IAppConfig config, 
            IPersonEmailBL personemail, 
            IMailService mail,
            IMapper mapper,
            ILogger<EmailController> logger,
            IEmailTypeBL emailType,
            IAuditLogBL audit,
            IChangeRequestBL changeRequest)
        {
            _logger = logger;
            _user = user;
            _config = config;
            _email = email;
            _mapper = mapper;
            _instemail = instemail;
            _login = login;
            _personemail = personemail;
            _mail = mail; 
            _httpContext = httpContext;
            _emailType = emailType;
            _audit =audit;
            _changeRequest = changeRequest;
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> SetStatus(int areaId, string input)
        {

            try
            {
                // The input is a JSON string, not a bound model. A literal "null" gives a null
                // item, and the NullReferenceException on the next line ends in the generic error
                // response.
                var item = JsonSerializer.Deserialize<ContactEmailInputDto>(input);
                // This is a soft delete: a new ContactEmail carrying only the id, Active set to
                // false and the updater is passed to UpdateStatus.
                var status = await _email.UpdateStatus(new ContactEmail() { Active = false, EmailId = item.EmailId, UpdatedBy = LoggedInUser.EmailAddress });
                return Json(new { Success = status, Message = status ? "Email deleted successfully." : "Failed to delete Email." });

            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(EmailController));
                return Json(new { Success = false, Message = "Unexpected error deleting email." });

            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(string institutionId, string id)
        {
            try
            {
                // Guid.Parse throws on a malformed id, and int.Parse below throws on a non-numeric
                // institution id. Both go to the catch, which redirects to the institution list.
                Guid emailId = Guid.Parse(id);
                var contactEmail = await _email.GetById(emailId);
                await _email.UpdateStatus(new ContactEmail() { Active = false, EmailId = emailId, UpdatedBy = LoggedInUser.EmailAddress });
                // After the status change, the institution's email list is reloaded so the
                // returned partial reflects the deletion.
                var result = await _instemail.GetContactEmails(int.Parse(institutionId));
                return PartialView("_contactemail", result);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(EmailController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("institutionlist", "institution");
            }
        }
        /// <summary>
        /// Sets CreatedBy before saving and returns the Guid that Save yields. Callers use that
        /// Guid to build their link records.
        /// </summary>
        private async Task<Guid> CreateEmail(ContactEmail contactEmail)
        {
            contactEmail.CreatedBy = LoggedInUser.EmailAddress;
            return await _email.Save(contactEmail);
        }
        [HttpGet]
        public async Task<JsonResult> GetEmail(string emailId)
        {
            try
            {
                // A malformed emailId makes Guid.Parse throw, and the caller then gets isSuccess
                // false with no email.
                var response = await _email.GetById(Guid.Parse(emailId));
                return Json(new { isSuccess = true, email = response });
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(EmailController));
                return Json(new { isSuccess = false });
            }
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> SaveEmail(ContactEmailInputDto emailInput, string updatedBy)
        {
            try
            {
                if (emailInput == null)
                    return Json(new { success = false, message = "Invalid email data." });

                // Stays false unless one of the two branches below reports success.
                bool isSuccess = false;

                // New email
                if (emailInput.EmailId == Guid.Empty)
                {
                    // The DTO is mapped to a new ContactEmail. The Guid it returns becomes the
                    // foreign key in the institution link, so the link cannot be saved before
                    // this.
                    var email = _mapper.Map<ContactEmail>(emailInput);
                    Guid createdEmailId = await CreateEmail(email);

                    // Map institution email
                    var institutionEmail = new InstitutionEmail
                    {
                        EmailId = createdEmailId,
                        InstitutionId = emailInput.InstitutionId
                    };

                    isSuccess = await _instemail.Save(institutionEmail);
                }
                // Existing email -> create change request
                else
                {
                    // An existing email is not edited directly here: the business layer records a
                    // change request with the submitter's email, and its boolean result becomes
                    // isSuccess.
                    var changeResult = await _changeRequest.UpdateContactEmail(emailInput, LoggedInUser.EmailAddress);

                    if (!changeResult)
                    {
                        
                        isSuccess = false;
                    }
                    else
                    {
                        isSuccess = true;
                    }
                }

                // AJAX request
                if (Request.Headers["X-Requested-With"] == "XMLHttpRequest")
                {
                    return Json(new
                    {
                        success = isSuccess,
                        message = isSuccess ? "Email saved successfully." : SystemMessages.Message.UpdateFailed
                    });
                }

                // Normal request
                if (!isSuccess)
                {
                    // TempData lasts through the redirect, so the message can be shown on the
                    // institution edit page.
                    TempData["ErrorMessage"] = SystemMessages.Message.UpdateFailed;
                }

                // The redirect passes tabId "institution-email" alongside the institution id and
                // areaId 0.
                return RedirectToAction("edit", "institution", new
                {
                    id = emailInput.InstitutionId,
                    areaId = 0,
                    tabId = "institution-email"
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(EmailController));

                if (Request.Headers["X-Requested-With"] == "XMLHttpRequest")
                {
                    return Json(new
                    {
                        success = false,
                        message = SystemMessages.Message.ErrorMessage
                    });
                }

                TempData["ErrorMessage"] = SystemMessages.Message.ErrorMessage;

                // The null-conditional guards the case where emailInput is null, falling back to
                // id 0. This redirect carries no tabId.
                return RedirectToAction("edit", "institution", new
                {
                    id = emailInput?.InstitutionId ?? 0,
                    areaId = 0
                });
            }
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ChangePractitionerEmail(int areaId, string emailId, string input)
        {
            try
            {
                PractitionerEmailChangeInput email = JsonSerializer.Deserialize<PractitionerEmailChangeInput>(input);

                // Deserializing the JSON text "null" gives null, which is answered here rather
                // than failing later on a property read.
                if (email == null)
                    return Json(new { Success = false, Message = "Invalid email data."});
                if (email.IsPrimary)
                {
                    // When the address is to become primary, it is looked up as a login username.
                    // Any match that has a non-empty email address blocks the change, because
                    // primary addresses are also written as usernames below.
                    var user=await _login.GetByUsername(new PersonLogin() { UserName = email.NewEmail });
                    if (!string.IsNullOrEmpty(user?.Person?.Email?.EmailAddress))
                        return Json(new { Success = false, Message = "The email address is already in use as a login username." });
                }
                //add new email
                bool isNewEmail = string.IsNullOrWhiteSpace(email.OldEmail);
                // A blank OldEmail means the practitioner is adding an address. Adding needs no
                // verification, while replacing one starts the token flow further down.
                if (isNewEmail == true)
                {
                    var newContact = new ContactEmail
                    {
                        EmailAddress = email.NewEmail,
                        IsPrimary = email.IsPrimary,
                        EmailTypeId = email.EmailTypeId,
                        CreatedBy = LoggedInUser.EmailAddress
                    };
                    Guid newEmailId = await CreateEmail(newContact);
                    var personEmail = new PersonEmail() { EmailId = newEmailId, PersonId = email.PersonId };
                    personEmail.EmailId = newEmailId;
                    // The PersonEmail link uses the Guid returned by CreateEmail, so it is saved
                    // only after the contact row exists.
                    await _personemail.Save(personEmail);
                    if (email.IsPrimary)
                    {
                        // A primary address also becomes the login username, with the acting
                        // user's username passed as the updater.
                        bool isUsernameSave = await _login.UpdateUsername(email.PersonId, email.NewEmail,LoggedInUser.UserName);
                        // The address and its link are already saved at this point, so this
                        // failure reports a partial success and nothing is undone.
                        if (!isUsernameSave)
                            return Json(new { Success = false, Message = "Email Address Added. But the system could not update the username" });
                    }
                    return Json(new { Success = true, Message = "Email Address Added." });
                }

                //request email change
                var change = new PractitionerEmailChangeInput
                {
                    PersonId = email.PersonId,
                    OldEmail = email.OldEmail,
                    NewEmail = email.NewEmail,
                    Token = Guid.NewGuid(),
                    IsPrimary = email.IsPrimary,
                    EmailTypeId = email.EmailTypeId
                };

                // The link is built from the current request's scheme and host, so it points at
                // whichever host name served this request.
                string baseUrl = $"{this.Request.Scheme}://{this.Request.Host}";
                var verificationLink = $"{baseUrl}/practitioner/verify-email-change?token={change.Token}";

                // If the token cannot be stored, no mail is sent, because a link without a stored
                // token would point at no change request.
                bool IsSaved = await _email.InsertEmailChangeToken(change);
                if (!IsSaved)
                    return Json(new { Success = false, Message = "Failed to change email. Make sure it’s valid and not used by another user." });

                //list of recipants
                var toRecipients = new List<MailAddress>() { new MailAddress() { EmailAddress = email.NewEmail, DisplayName = "Practitioner" } };
                // The mail template id comes from configuration. The data array holds positional
                // values for the template in a fixed order: display name, old address, new
                // address, link.
                int templateId = _config.MailKey.EmailChangeRequest;
                object[] data = { "Practitioner", email.OldEmail, email.NewEmail, verificationLink };
                MailRequest mailData = new MailRequest() { MailId = templateId, ToEmail = toRecipients, Data = data };

                var response = await _mail.SendEmail(mailData);
                // The token is already stored when sending fails. The mail service's own message
                // is passed back to the caller.
                if (!response.Success)
                    return Json( new { Success = false, Message = response.Message});


                return Json(new { Success = true, Message = "Change request was submitted successfully. The practitioner should verify the email to complete the change. An Email with the verification link have been send to the new email" });
            }
            catch
            {
                return Json(new { Success = false, Message = "The system encountered an unexpected error." });
            }
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ChangeEmail(int areaId, string emailId,  string input)
        {

            try
            {
                // As in the other JSON actions, the email comes as a serialized string. A null
                // result skips all work and renders an empty list.
                var inputEmail = JsonSerializer.Deserialize<ContactEmailInputDto>(input);


                if (inputEmail != null)
                {
                    
                    var email = _mapper.Map<ContactEmail>(inputEmail);
                    //add email
                    if (string.IsNullOrEmpty(emailId))
                    {
                        Guid IdCreated = await CreateEmail(email);
                        //save to either person or institution
                        if (areaId == _config.AddressArea.InstitutionAreaId)
                        {
                            var institutionEmail = _mapper.Map<InstitutionEmail>(inputEmail);
                            institutionEmail.EmailId = IdCreated;
                            await _instemail.Save(institutionEmail);
                        }
                        else if (areaId == _config.AddressArea.PersonAreaId)
                        {
                            var personEmail = _mapper.Map<PersonEmail>(inputEmail);
                            personEmail.EmailId = IdCreated;
                            await _personemail.Save(personEmail);
                        }
                    }
                    else
                    {
                        //update email
                        email.EmailId = Guid.Parse(emailId);
                        email.UpdatedBy = LoggedInUser.EmailAddress;
                        await _email.Update(email);
                    }
                    var result = new List<ContactEmail>();

                    // Any areaId other than the person area reloads the institution's list, using
                    // the ids carried on the input DTO.
                    if (areaId == _config.AddressArea.PersonAreaId)
                       result = await _personemail.GetContactEmails(inputEmail.PersonId);
                    else
                       result =  await _instemail.GetContactEmails(inputEmail.InstitutionId);

                    return PartialView("_contactemail", result);

                }
                return PartialView("_contactemail", new List<ContactEmail>());

            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(EmailController));
                // On error the caller gets JSON feedback rather than HTML, so client code must
                // handle both response shapes.
                return Json(new JsonFeedback { Message = SystemMessages.Message.ErrorMessage, Success = false });

            }



        }


        [HttpGet]
        public async Task<IActionResult> GetEmails(int institutionId)
        {

            // Has no try/catch, so a failure in the lookup propagates out of the action.
            var response = await _instemail.GetContactEmails(institutionId);
            return PartialView("_ContactEmail", response);
        }

        /// <summary>
        /// Records an audit entry under the entity name "ContactEmail" that holds only the address
        /// and its primary flag. The anonymous type's ToString writes both values into the log
        /// text.
        /// </summary>
        private async Task auditEmail(string primaryKey, string action, ContactEmailInputDto contactEmail)
        {
            _logger.LogInformation("Auditing email");
            var newValue = new
            {
                EmailAddress = contactEmail.EmailAddress,
                IsPrimary = contactEmail.IsPrimary,
            };
            _logger.LogInformation("Saving audit for constact email "+newValue.ToString());
            await _audit.CreateAuditLog("ContactEmail", primaryKey, newValue, action, LoggedInUser.EmailAddress);
        }
        /// <summary>
        /// Same as the overload above, but it reads the values from the ContactEmail entity instead
        /// of the input DTO.
        /// </summary>
        private async Task auditEmail(string primaryKey, string action, ContactEmail contactEmail)
        {
            _logger.LogInformation("Auditing email");
            var newValue = new
            {
                EmailAddress = contactEmail.EmailAddress,
                IsPrimary = contactEmail.IsPrimary,
            };
            _logger.LogInformation("Saving audit for constact email " + newValue.ToString());
            await _audit.CreateAuditLog("ContactEmail", primaryKey, newValue, action, LoggedInUser.EmailAddress);
        }
        /// <summary>
        /// Each access calls GetUser with the current HttpContext and caches nothing, so one action
        /// may look up the session several times.
        /// </summary>
        private LoginSession LoggedInUser
        {
            get
            {
                return _user.GetUser(_httpContext.HttpContext);

            }
        }
    }
