/*
 * Serves the account pages: sign-in and sign-out, password recovery and change, avatar upload, and
 * email change. Each action hands data work to injected business-layer services and reads limits
 * and mail template keys from the app configuration. Outcomes appear either as model-state errors
 * on the same view or on the shared "succesful" feedback view. Password recovery takes two
 * requests: ForgotPassword mails a time-limited protected token, and ResetPassword unprotects it
 * with the same protector, sets a random password and mails it. Email change stores a GUID token
 * and mails a link that VerifyEmailChange later confirms.
 */
using AutoMapper;
using TALTETRA;
using TALTETRA.Common.Models;
using TALTETRA.Config;
using TALTETRA.Models;
using TALTETRA.Security;
using MailCommunication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;

using static QuestPDF.Helpers.Colors;

namespace ALVINEX.Controllers
{
    public class AccountController : Controller
    {
        private readonly IPersonLoginBL _login;
        private readonly ILoginSessionBL _session;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<AccountController> _logger;
        private readonly IMapper _mapper;
        private readonly IAppConfig _config;
        private readonly IPersonBL _person;
        private readonly IMailService _mail;
        private readonly IContactEmailBL _contactEmail;
        /// <summary>
        /// Issues and checks password-reset tokens; the expiry is sealed inside each token, so
        /// nothing needs to be stored server-side to enforce the one-hour window.
        /// </summary>
        private readonly ITimeLimitedDataProtector _resetToken;

        public AccountController(IPersonLoginBL login, IPersonBL person, ILoginSessionBL session, IMapper mapper, IAppConfig config, IMailService mail, IHttpContextAccessor httpContext, ILogger<AccountController> logger, IContactEmailBL contactEmail, IDataProtectionProvider dataProtection)
        {
            // The purpose string is the name ResetPassword, so only a protector created with that
            // same purpose can unprotect these tokens. ForgotPassword and ResetPassword share this
            // one instance.
            _resetToken = dataProtection.CreateProtector(nameof(ResetPassword)).ToTimeLimitedDataProtector();
            _mail = mail;
            _login = login;
            _logger = logger;
            _contactEmail = contactEmail;
            _session = session;
            _config = config;
            _mapper = mapper;
            _person = person;
            _httpContext = httpContext;
        }

        [HttpGet]
        public IActionResult Login()
        {
            return View();
        }

        [HttpGet]
        public IActionResult ForgotPassword()
        {
            return View(new PersonLogin());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ForgotPassword(PersonLogin input)
        {
            try
            {
                // Looks the account up by the username typed into the form.
                PersonLogin user = await _login.GetByUsername(input);
                // A user whose Person is null makes this expression null, so that case is reported
                // as username not found rather than mailed.
                if (!string.IsNullOrEmpty(user.Person?.Email.EmailAddress))
                {
                    //mail the account a link that resets the password when followed within the hour
                    string token = _resetToken.Protect(user.UserName, TimeSpan.FromHours(1));
                    // The link points back at the host and scheme of the current request. Protect
                    // returns URL-safe base64 text, so the token can go into the query string as
                    // is.
                    string resetLink = $"{Request.Scheme}://{Request.Host}/account/resetpassword?token={token}";
                    var toEmail = new List<MailAddress>() { new MailAddress() { EmailAddress = user.Person.Email.EmailAddress, DisplayName = string.Format("{0} {1} {2}", user.Person.FirstName, user.Person.MiddleName, user.Person.LastName) } };
                    // The values are passed by position to the StaffNotification template:
                    // subject, HTML body carrying the link, then the recipient's display name.
                    object[] data = new object[] { "Your password reset request", $"A request to reset your {_config.MailSetting.DisplayName} password (<a href=\"{resetLink}\">follow this link within an hour to receive a new password</a>)", toEmail[0].DisplayName };
                    MailResponse sent = await _mail.SendEmail(new MailRequest { MailId = _config.MailKey.StaffNotification, ToEmail = toEmail, Data = data });

                    // The send result's message is shown as a form message whether the mail
                    // succeeded or failed, and the same form is rendered again.
                    ModelState.AddModelError("", sent.Message);
                    return View(input);
                }

                ModelState.AddModelError("", SystemMessages.Message.UserNameNotFound);
                return View(input);
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AccountController));
                return View(input);
            }
        }

        [HttpGet]
        public async Task<IActionResult> ResetPassword(string token)
        {
            // Starts as an error result, so it stays an error unless a password is created and the
            // mail step replaces it.
            var feedback = new FeedBack { Root = "Forgot Password", Action = "Reset Password", Caption = "Error", Message = SystemMessages.Message.ErrorMessage };
            try
            {
                // Unprotect throws CryptographicException when the token is past its hour,
                // altered, or made under another purpose; the first catch below turns that into an
                // "invalid or expired" message.
                PersonLogin user = await _login.GetByUsername(new PersonLogin { UserName = _resetToken.Unprotect(token) });
                // The generated password is exactly the configured minimum length, so it also
                // meets the length rule ChangePassword enforces.
                int passwordLength = _config.Security.MinimumPasswordSize;
                string newPassword = _login.GenerateRandomString(passwordLength);

                //create new password, then mail it
                bool isPasswordCreated = await _login.CreateNewPassword(new ChangePassword { PersonId = user.PersonId, Password = newPassword, UserName = user.UserName, UpdatedBy = user.UserName });
                if (isPasswordCreated)
                {
                    // Mailed only after the store reports success, so the user never receives a
                    // password that was not saved.
                    MailResponse sent = await SendEmail(user, newPassword);
                    feedback.Caption = sent.Success ? "Success" : "Error";
                    feedback.Message = sent.Message;
                    feedback.Successful = sent.Success;
                }
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                feedback.Message = "Invalid or expired link provided";
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AccountController));
            }
            // Every path, including both catches, ends on the shared feedback view.
            return View("succesful", feedback);
        }

        /// <summary>
        /// Mails a freshly generated password using the ForgotPassword template. Failures come back
        /// as a MailResponse rather than an exception, so ResetPassword can read Success and
        /// Message directly.
        /// </summary>
        private async Task<MailResponse> SendEmail(PersonLogin user, string newPassword)
        {
            try
            {
                var toEmail = new List<MailAddress>() { new MailAddress() { EmailAddress = user.Person.Email.EmailAddress, DisplayName = string.Format("{0} {1} {2}", user.Person.FirstName, user.Person.MiddleName, user.Person.LastName) } };
                int mailKeyId = _config.MailKey.ForgotPassword;
                // Positional template data: application display name, username, new password.
                object[] data = new object[] { _config.MailSetting.DisplayName, user.UserName, newPassword };
                var mailRequest = new MailRequest { MailId = mailKeyId, ToEmail = toEmail, Data = data };
                return await _mail.SendEmail(mailRequest);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AccountController));
                // Success is false and Message is the not-sent text; callers read only those two
                // fields, and the stack trace goes into ErrorMessage.
                return new MailResponse { ErrorMessage = ex.StackTrace, Success = false, Message = SystemMessages.Message.EmailNotSent };
            }
        }

        [HttpGet]
        [Authorize]
        public IActionResult ChangePassword()
        {
            // Prefills the form with the signed-in user's id and username from the session.
            return View(new ChangePasswordModel() { PersonId = LoggedInUser.PersonId, UserName = LoggedInUser.UserName });
        }

        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ChangePassword(ChangePasswordModel input)
        {
            try
            {
                // Counts characters against the configured minimum; with a minimum of 8, "abc1234"
                // (7 characters) fails.
                bool canChangePassword = input.Password.Length >= _config.Security.MinimumPasswordSize;
                // The false argument makes the comparison case-sensitive, so "Secret1" and
                // "secret1" count as different passwords.
                bool samePassword = string.Compare(input.OldPassword, input.Password, false) == 0;

                //we create ruls first
                if (ModelState.IsValid && !samePassword && canChangePassword)
                {
                    //we are clear and sure to go
                    var authInput = _mapper.Map<ChangePassword>(input);
                    // The audit field gets the signed-in user's email address here, while
                    // ResetPassword records the username.
                    authInput.UpdatedBy = LoggedInUser.EmailAddress;
                    bool successful = await _login.UpdatePassword(authInput);

                    if (successful)
                    {
                        ViewBag.Root = "Security";
                        ViewBag.Action = "Change Password";
                        ViewBag.Caption = "Change Password";           
                        return View("succesful", new FeedBack { Caption = "Success", Message = SystemMessages.Message.PasswordUpdateSuccesful });
                    }

                    ModelState.AddModelError("", SystemMessages.Message.PasswordUpdateFailed);
                    return View(input);
                }

                //the input is not valid and we display that to user
                ModelState.AddModelError("", samePassword ? SystemMessages.Message.PasswordsSame : !canChangePassword ? string.Format(SystemMessages.Message.MinimumPasswordLengthNotMet, _config.Security.MinimumPasswordSize) : SystemMessages.Message.PasswordsNotMatching);
                return View(input);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AccountController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        [HttpGet]
        [Authorize]
        public async Task<IActionResult> LogOut()
        {
            // Clears the session cookie for the current request before sending the user back to
            // the login page.
            await _session.SignOut(_httpContext.HttpContext);
            return RedirectToAction("login", "account");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Login(PersonLogin input, string returnUrl)
        {
            try
            {

                // A PersonId above zero marks a successful authentication; any other value falls
                // through to the invalid-login message.
                var authenticate = await _login.Authenticate(input);
                if (authenticate.PersonId > 0)
                {
                    // Carries the remember-me choice from the form onto the authenticated session
                    // object, so SetCookie can use it.
                    authenticate.RememberLogin = input.RememberLogin;
                    await _session.SetCookie(_httpContext.HttpContext, authenticate);
                    // Only local URLs from the query string are followed; a missing or off-site
                    // returnUrl sends the user to the dashboard.
                    if (returnUrl != null && Url.IsLocalUrl(returnUrl))
                    {
                        return Redirect(returnUrl);
                    }
                    return RedirectToAction("index", "dashboard");
                }
                ModelState.AddModelError("", SystemMessages.Message.InvalidLoginMessage);
                return View(input);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AccountController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }


        [HttpGet]
        [Authorize]
        public IActionResult UploadAvatar()
        {
            // The form is bound to the signed-in user's id.
            return View(new ProfilePhotoModel { PersonId = LoggedInUser.PersonId });
        }

        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> UploadAvatar(ProfilePhotoModel input)
        {
            // A missing file or a zero-byte upload is rejected before any image work.
            if (input.PostedFile != null && input.PostedFile.Length > 0)
            {

                // SavePicture validates and writes the file; only when it succeeds is the stored
                // file name saved on the person record.
                var result = await SavePicture(input);
                if (result.Successful)
                {
                    // The new file name, not the uploaded name, becomes the avatar reference.
                    var profile = _mapper.Map<Person>(input);
                    profile.AvatarImage = result.Reference;
                    bool saved = await _person.UpdateAvatar(profile);
                    // Adds the outcome message to model state. On success the feedback view is
                    // shown instead, so the message is only seen when the update fails.
                    ModelState.AddModelError("", saved ? SystemMessages.Message.UploadPictureSuccessful : SystemMessages.Message.UploadPictureFailed);
                    return saved ? View("succesful", new FeedBack
                    {
                        Root = "Profile Picture",
                        Action = "Profile Picture Upload",
                        Caption = "Profile Picture Upload",
                        Message = saved ? SystemMessages.Message.UploadPictureSuccessful : SystemMessages.Message.UploadPictureFailed,
                        Successful = saved
                    }) : View(input);
                }
                else
                    ModelState.AddModelError("", result.Message);
            }
            else
                ModelState.AddModelError("", "Please select a photo to upload");

            return View(input);

        }

        /// <summary>
        /// Runs the checks in order — byte size, pixel dimensions, detected format — then writes
        /// the file under a generated name. Failures return a ResponseFeedBack with Successful
        /// false and an empty Reference.
        /// </summary>
        [Authorize]
        public async Task<ResponseFeedBack> SavePicture(ProfilePhotoModel input)
        {
            try
            {
                // Create new file name etc
                #region config
                int kb = 1024; // kilo byte is 1024 bytes not 1000
                // 16 × 1024 = 16384 bytes, the size of the copy buffer allocated below.
                int maxFileSize = 16 * kb;

                #endregion
                // The limit is in bytes. The message shows it in KB by integer division, so a
                // limit of 204800 bytes shows as 200 KB and any remainder is dropped.
                if (input.PostedFile.Length > _config.Avatar.MaxFileSize)
                {

                    return new ResponseFeedBack
                    {
                        Reference = string.Empty,
                        Message = $"{SystemMessages.Message.UploadFileMoreThanMaxSize} {_config.Avatar.MaxFileSize / kb} KB.",
                        Successful = false
                    };

                }
                // Decoding the stream reads the real pixel size. Data that cannot be decoded
                // throws and ends in the catch, which returns the generic error.
                using (Image image = Image.Load(input.PostedFile.OpenReadStream()))
                {

                    // Either dimension over its configured limit rejects the image; one that
                    // exactly matches both limits is accepted.
                    if (image.Width > _config.Avatar.Width || image.Height > _config.Avatar.Height)
                    {

                        //create feedback
                        return new ResponseFeedBack
                        {
                            Reference = string.Empty,
                            Message = $"Your image should not be more than {_config.Avatar.Height}px in Height and {_config.Avatar.Width}px Width.",
                            Successful = false
                        };
                    }
                }
                var postedFile = input.PostedFile;
                string root = _config.AppData.GlobalRootFolder;
                string folderPath = _config.Avatar.AvatarFolder;
                var filenName = postedFile.FileName;


                // Takes the text after the last dot. With no dot, LastIndexOf gives -1, the start
                // becomes 0, and the whole file name is treated as the extension; "photo.JPG"
                // yields "JPG".
                var lastIndexOf = filenName.LastIndexOf('.') + 1;


                var extension = filenName[lastIndexOf..];

                IImageFormat format;
                using (Stream formatStream = postedFile.OpenReadStream())
                {
                    format = Image.DetectFormat(formatStream);
                }
                // Without a detected format there is no extension to fall back on, so the upload
                // is refused.
                if (format == null || !format.FileExtensions.Any())
                {
                    return new ResponseFeedBack
                    {
                        Reference = string.Empty,
                        Message = SystemMessages.Message.UploadPictureFailed,
                        Successful = false
                    };
                }
                // Keeps the user's extension only when it is one the detected format uses,
                // ignoring case. Otherwise the format's first listed extension is used, so a PNG
                // uploaded as "pic.jpg" is saved with a PNG extension.
                if (!format.FileExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
                {
                    extension = format.FileExtensions.First();
                }


                var now = DateTime.Now;
                // Builds a stamp from year, two-digit month, day and second, then milliseconds
                // without padding. Month 3 becomes "03", second 7 becomes "07", millisecond 5
                // stays "5". Hours and minutes are not included.
                string dateIndex = $"{now.Year}{now.Month.ToString("D2")}{now.Day.ToString("D2")}{now.Second.ToString("D2")}{now.Millisecond}";
                // Prefixing the user's id keeps names from different users apart even when their
                // stamps match.
                string newFileName = $"uid_{LoggedInUser.PersonId}_{dateIndex}.{extension}";
                // The path is relative to the process working directory. Path.Combine drops the
                // earlier parts if root or folderPath is an absolute path.
                string savePath = Path.Combine(Directory.GetCurrentDirectory(), root, folderPath);
                var fullFilePath = Path.Combine(savePath, newFileName);
                var fileSize = postedFile.Length;
                byte[] bytes = new byte[maxFileSize];


                using (var stream = new FileStream(fullFilePath, FileMode.Create))
                {
                    await postedFile.CopyToAsync(stream);
                };

                //copy file to save path
                using (FileStream writeStream = System.IO.File.Create(fullFilePath))
                {

                    using (Stream readStream = postedFile.OpenReadStream())
                    {
                        int bytesRead;

                        // Copies the upload in chunks of up to 16384 bytes until Read returns 0.
                        while ((bytesRead = readStream.Read(bytes, 0, bytes.Length)) > 0)
                        {

                            // Writes only the bytes read in this pass, so the shorter final chunk
                            // adds no stale buffer content.
                            await writeStream.WriteAsync(bytes.AsMemory(0, bytesRead));

                        }
                        //create feedback
                        return new ResponseFeedBack
                        {
                            Reference = newFileName,
                            Message = SystemMessages.Message.UploadSuccessful,
                            Successful = true
                        };
                    }

                }

            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AccountController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return new ResponseFeedBack
                {
                    Reference = string.Empty,
                    Message = SystemMessages.Message.ErrorMessage,
                    Successful = false
                };
            }
        }

        [HttpGet]
        [Authorize]
        public async Task<IActionResult> ChangeEmail()
        {
                   
            // Loads the signed-in person so the form can show the current address.
            var profile  = await _person.GetById(LoggedInUser.PersonId);
                
            var input = _mapper.Map<PractitionerEmailChange>(profile);
            // OldEmail is filled from the stored profile, not from user input.
            input.OldEmail = profile.Email.EmailAddress;
            return View(input);

        }

        [HttpPost]
        [Authorize]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ChangeEmail(PractitionerEmailChange input)
        {
            try
            {
                // Model validation runs first; the checks below only run on input that passed it.
                if (!ModelState.IsValid)
                {
                    return View(input);
                }
                
                // NewEmail must equal ConfirmNewPassword exactly; this is an ordinal,
                // case-sensitive string comparison.
                if (input.NewEmail != input.ConfirmNewPassword)
                {
                    ModelState.AddModelError("", "Email and confirmation email do not match.");
                    return View(input);
                }

                //check if email exists
                var existingUser = await _login.GetByUsername(new PersonLogin
                {
                    UserName = input.NewEmail
                });
                // Any account already found under the new address blocks the change. A null result
                // at any level counts as not found.
                if (!string.IsNullOrEmpty(existingUser?.Person?.Email?.EmailAddress))
                {
                    ModelState.AddModelError("", "Email address already exists");
                    return View(input);
                }
                // Create verification input
                var emailChange = new PractitionerEmailChangeInput
                {
                    PersonId = LoggedInUser.PersonId,
                    OldEmail = input.OldEmail,
                    NewEmail = input.NewEmail,
                    Token = Guid.NewGuid(),
                    IsPrimary = true,
                    EmailTypeId = 1,
                    CreatedBy = LoggedInUser.EmailAddress
                };

                // The verification link is built from the scheme and host of the current request.
                var serverUrl = $"{Request.Scheme}://{Request.Host}";

                // Create verification link
                string verificationLink = $"{serverUrl}/practitioner/verify-email-change?token={emailChange.Token}";

                // Save change request
                bool saved = await _contactEmail.InsertEmailChangeToken(emailChange);
                // The mail is sent only after the change request and its token have been stored.
                if (!saved)
                {
                    ModelState.AddModelError("", "Failed to change email please check if the email is correct or not registered to another user");
                    return View(input);
                }

                // Send email notification
                var toEmail = new List<MailAddress>() { new MailAddress() { EmailAddress = emailChange.NewEmail, DisplayName = LoggedInUser.FullName } };
                // Positional template data for EmailChangeRequest: full name, old address, new
                // address, verification link.
                var mailRequest = new MailRequest
                {
                    MailId = _config.MailKey.EmailChangeRequest,
                    ToEmail = toEmail,
                    Data = new object[] { LoggedInUser.FullName, input.OldEmail, emailChange.NewEmail, verificationLink }
                };

                var response = await _mail.SendEmail(mailRequest);
                // When the send fails, the mail service's message is shown on the form.
                if (!response.Success)
                {
                    ModelState.AddModelError("", response.Message);
                    return View(input);
                }

                var feedback = new FeedBack
                {
                    Root = "Change Email",
                    Action = "Change Email",
                    Caption = "Success",
                    Message = "A verification link has been sent to your new email address. Please check your inbox to verify the change.",
                    Successful = true
                };

                return View("succesful", feedback);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AccountController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        
        /// <summary>
        /// The absolute route replaces the controller's conventional path, so this action answers
        /// at practitioner/verify-email-change. AllowAnonymous lets the link open without a
        /// sign-in.
        /// </summary>
        [HttpGet("practitioner/verify-email-change")]
        [AllowAnonymous]
        public async Task<IActionResult> VerifyEmailChange(Guid token)
        {
            try
            {
                // The GUID from the link goes to the confirmation call; false is reported to the
                // user as an invalid token.
                bool success = await _contactEmail.PractitionerConfirmEmailChange(token, null);
                if (success)
                {
                    var feedback = new FeedBack
                    {
                        Root = "Email Verification",
                        Action = "Email Verification",
                        Caption = "Success",
                        Message = "Your email address has been successfully updated.",
                        Successful = true
                    };
                    return View("succesful", feedback);
                }

                // All outcomes, including failure, render the shared feedback view with a
                // different caption and message.
                var errorFeedback = new FeedBack
                {
                    Root = "Email Verification",
                    Action = "Email Verification",
                    Caption = "Error",
                    Message = "Invalid token provided",
                    Successful = false
                };
                return View("succesful", errorFeedback);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AccountController));

                var errorFeedback = new FeedBack
                {
                    Root = "Email Verification",
                    Action = "Email Verification",
                    Caption = "Error",
                    Message = SystemMessages.Message.ErrorMessage,
                    Successful = false
                };
                return View("succesful", errorFeedback);
            }
        }

        /// <summary>
        /// Every read calls GetUser on the current request again, so each use within an action does
        /// a fresh session lookup.
        /// </summary>
        private LoginSession LoggedInUser
        {
            get
            {
                return _session.GetUser(_httpContext.HttpContext);
            }
        }
    }
}
