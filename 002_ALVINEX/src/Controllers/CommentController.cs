/*
 * Stores comments made on an institution and emails that institution's practitioners about each
 * new one. SetInstitutionComment takes the comment as a JSON string and saves it under the
 * signed-in user's email. It then copies the new id onto the comment, runs
 * SendCommentNotifications and returns the institution's comments, fetched for the user's role, as
 * the _comment partial. Notification errors are logged inside SendCommentNotifications and never
 * fail the save; any other error in the action returns a JSON feedback object instead of HTML.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using AutoMapper;
using MailCommunication;
using Configuration = TALTETRA.Config;
using Newtonsoft.Json;
using TALTETRA;
using TALTETRA.Security;

namespace ALVINEX.Controllers;

[Authorize]
public class CommentController : Controller
{
    private readonly ILoginSessionBL _user;
    private readonly ICommentBL _comment;
    private readonly IPractitionerBL _practitioner;
    private readonly IPersonEmailBL _personEmail;
    private readonly IInstitutionBL _institution;
    private readonly IMailService _mail;
    private readonly IMapper _mapper;
    private readonly Configuration.IAppConfig _config;
    private readonly IHttpContextAccessor _httpContext;
    private readonly ILogger<CommentController> _logger;

    public CommentController(ILoginSessionBL user, IHttpContextAccessor httpContext, ICommentBL comment,
        IPractitionerBL practitioner, IPersonEmailBL personEmail, IInstitutionBL institution, IMailService mail, 
        Configuration.IAppConfig config, IMapper mapper, ILogger<CommentController> logger)
    {
        _logger = logger;
        _user = user;
        _config = config;
        _comment = comment;
        _mapper = mapper;
        _practitioner = practitioner;
        _personEmail = personEmail;
        _institution = institution;
        _mail = mail;
        _httpContext = httpContext;
    }

    /// <summary>
    /// Loads the comments for an institution id given as a string, passing the current user's
    /// RoleId to GetComments, and renders them with the _comment partial. int.Parse throws on a
    /// non-numeric id.
    /// </summary>
    private async Task<IActionResult> GetInstitutionComments(string institutionId)
    {
        int roleId = _user.GetUser(_httpContext.HttpContext).RoleId;
        List<Comment> result = await _comment.GetComments(int.Parse(institutionId), roleId);
        return PartialView("_comment", result);
    }

    /// <summary>
    /// Saves the comment stamped with the user's email, then sends notifications and returns the id
    /// from Save. Unlike SetInstitutionComment, it does not copy that id onto the comment.
    /// </summary>
    private async Task<long> CreateComment(Comment comment)
    {
        comment.CreatedBy = LoggedInUser.EmailAddress;
        long result = await _comment.Save(comment);
        await SendCommentNotifications(comment);
        return result;
    }

    private async Task SendCommentNotifications(Comment comment)
    {
        // The whole body sits in this try block, so any failure while looking up recipients or
        // sending is logged and not rethrown to the caller.
        try
        {
            // Get institution details
            Institution? institution = await _institution.GetById(comment.InstitutionId);
            // If no institution is found, no mail is built or sent.
            if (institution == null) return;

            // Get practitioners for email notifications
            var practitioners = await _practitioner.GetAllByInstitutionId(comment.InstitutionId);
            _logger.LogInformation("Practitioner list count: {0}", practitioners.Count);
            
            // Collect all email addresses
            var recipientList = new List<MailAddress>();
            // Each practitioner adds at most one recipient: the first contact email from
            // GetContactEmails. The practitioner is skipped when that list is null or empty, or
            // when its first address is blank. The display name is "FirstName LastName".
            foreach (var prac in practitioners)
            {
                var personEmails = await _personEmail.GetContactEmails(prac.PersonId);
                if (personEmails == null || personEmails.Count == 0) 
                {
                    _logger.LogInformation("No email found for practitioner: {0}", prac.PracEmail);
                    continue;
                }
                var email = personEmails.FirstOrDefault();
                _logger.LogInformation("Practitioner: {0}", email?.EmailAddress);
                
                if (!string.IsNullOrEmpty(email?.EmailAddress))
                {
                    recipientList.Add(new MailAddress
                    {
                        EmailAddress = email.EmailAddress,
                        DisplayName = $"{prac.FirstName} {prac.LastName}"
                    });
                }
            }
            
            _logger.LogInformation("Recipient list count: {0}", recipientList.Count);

            // Prepare email data
            int mailId = _config.MailKey.NewInstitutionComment;
            // The template data holds the institution name, then the comment text, in that order,
            // for the mail template chosen by the NewInstitutionComment key.
            object[] data = { institution.InstitutionName, comment.Comments };
            
            var request = new MailRequest
            {
                MailId = mailId,
                ToEmail = recipientList,
                Data = data
            };

            _logger.LogInformation("Sending email to {0}", 
                string.Join(", ", recipientList.Select(x => x.EmailAddress)));
                
            // Send email
            var response = await _mail.SendEmail(request);
            _logger.LogInformation("Email sending result: {0}", response);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(CommentController));
        }
    }

    /////////////////////// Ajax - to set comment/////////////////////////
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> SetInstitutionComment(string input)
    {
        try
        {
            int institutionId = 0;
            // DeserializeObject throws on malformed JSON, which the catch turns into a failed
            // JsonFeedback. A null result, as from the JSON literal null, skips the save and
            // leaves institutionId at 0 for the lookup below.
            Comment comment = JsonConvert.DeserializeObject<Comment>(input);
            if (comment != null)
            {
                institutionId = comment.InstitutionId;
                comment.CreatedBy = LoggedInUser.EmailAddress;
                var commentId = await _comment.Save(comment);
                // The id returned by Save is copied onto the comment before notifications go out.
                comment.CommentId = commentId;
                await SendCommentNotifications(comment);
            }
            List<Comment> result = await _comment.GetComments(institutionId, _user.GetUser(_httpContext.HttpContext).RoleId);
            return PartialView("_comment", result);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(CommentController));
            return Json(new TALTETRA.Common.JsonFeedback() { Message = SystemMessages.Message.ErrorMessage, Success = false });
        }
    }

    private TALTETRA.Security.LoginSession LoggedInUser
    {
        get { return _user.GetUser(_httpContext.HttpContext); }
    }

}
