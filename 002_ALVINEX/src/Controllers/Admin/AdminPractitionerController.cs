/*
 * Serves the admin screens for practitioner records: a paged list fed by a JSON endpoint, an email
 * edit form, a duplicate finder, and the submission and listing of pending change requests. Reads
 * go through the injected business-layer services. A deletion is not carried out here; it is
 * recorded as a Pending ChangeRequest row plus an audit entry, to be reviewed elsewhere. The
 * duplicate finder compares one practitioner with every active practitioner in four passes (name,
 * practice number, email, phone), and the first pass that lists a candidate keeps it. Actions
 * catch each exception, log it under the controller name, and either redirect to the list with a
 * TempData message and type or return a JSON error shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using TALTETRA;
using TALTETRA.Dto;
using TALTETRA.Models;
using TALTETRA.Security;
using ALVINEX;
using ALVINEX.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace ALVINEX.Controllers.Admin
{
    /// <summary>
    /// Every action needs an authenticated user, and the route prefix puts the action templates
    /// below it, for example admin/practitioner/list or admin/practitioner/edit/5.
    /// </summary>
    [Authorize]
    [Route("admin/practitioner")]
    public class AdminPractitionerController : Controller
    {
        /// <summary>
        /// Business-layer services and helpers, all supplied through the constructor; the
        /// controller keeps no other state between requests.
        /// </summary>
        private readonly ILoginSessionBL _user;
        private readonly IPractitionerBL _practitioner;
        private readonly IChangeRequestBL _changeRequest;
        private readonly IAuditLogBL _audit;
        private readonly IMapper _mapper;
        private readonly ILogger<AdminPractitionerController> _logger;
        private readonly IHttpContextAccessor _httpContext;
        private readonly IPractitionerStatusBL _status;
        private readonly ITitleBL _title;
        private readonly IProfessionBL _profession;
        private readonly IGenderBL _gender;
        private readonly IPersonAddressBL _address;
        private readonly IPersonPhoneBL _phone;
        private readonly IPersonEmailBL _email;
        private readonly IPractitionerInstitutionBL _practInst;
        private readonly IPersonBL _person;
        public AdminPractitionerController(
            ILoginSessionBL user,
            IPractitionerBL practitioner,
            IChangeRequestBL changeRequest,
            IAuditLogBL audit,
            IMapper mapper,
            ILogger<AdminPractitionerController> logger,
            IHttpContextAccessor httpContext,
            IPractitionerStatusBL status,
            ITitleBL title,
            IProfessionBL profession,
            IGenderBL gender,
            IPersonAddressBL address,
            IPersonPhoneBL phone,
            IPersonEmailBL email,
            IPractitionerInstitutionBL practInst,
            IPersonBL person

        )
        {
            _user = user;
            _practitioner = practitioner;
            _changeRequest = changeRequest;
            _audit = audit;
            _mapper = mapper;
            _logger = logger;
            _httpContext = httpContext;
            _status = status;
            _title = title;
            _profession = profession;
            _gender = gender;
            _address = address;
            _phone = phone;
            _email = email;
            _practInst = practInst;
            _person = person;
        }

        /// <summary>
        /// Gets the logged-in user information
        /// </summary>
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);

        /// <summary>
        /// Sets common view bags for practitioner views
        /// </summary>
        private async Task SetViewBags(int? statusId = null, int? titleId = null, int? professionId = null, int? genderId = null)
        {
            // Every list is loaded with GetByStatus(true), so the dropdowns offer only entries of
            // that status; a record whose current id is not among them gets no preselected option.
            var statusList = await _status.GetByStatus(true);
            var titleList = await _title.GetByStatus(true);
            var professionList = await _profession.GetByStatus(true);
            var genderList = await _gender.GetByStatus(true);

            // The second and third SelectList arguments are property names read by reflection, so
            // they must match the model properties exactly; the last argument preselects the
            // record's current value, and null selects nothing.
            ViewBag.StatusList = new SelectList(statusList, "StatusId", "StatusName", statusId);
            ViewBag.TitleList = new SelectList(titleList, "TitleId", "TitleName", titleId);
            ViewBag.ProfessionList = new SelectList(professionList, "ProfessionId", "ProfessionName", professionId);
            ViewBag.GenderList = new SelectList(genderList, "GenderId", "GenderName", genderId);
        }

        /// <summary>
        /// Renders only the page shell; the table rows are fetched afterwards from
        /// GetPractitionerList.
        /// </summary>
        [HttpGet("list")]
        public async Task<IActionResult> PractitionerList()
        {
            try
            {
                return View("~/Views/Admin/Practitioner/PractitionerList.cshtml");
            }
            catch (System.Exception ex)
            {

                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminPractitionerController));
                return RedirectToAction("Error", "Home");
            }
        }
        /// <summary>
        /// Server-side endpoint for a DataTables grid: paging, search and sort come from the
        /// request, and the reply must carry draw, recordsTotal, recordsFiltered and data under
        /// those exact names for the grid to read it.
        /// </summary>
        [HttpGet("get-practitioner-list")]
        public async Task<IActionResult> GetPractitionerList(DataTablesRequest request)
        {
            try
            {
                // The service returns the page of rows together with the total count and the count
                // after the search filter, which become recordsTotal and recordsFiltered.
                var (practitioners, totalRecords, filteredRecords) = await _practitioner.GetAllPractitioners(
                    request.PageNumber,
                    request.PageSize,
                    request.SearchTerm,
                    request.SortColumn,
                    request.SortOrder
                );

                // Each row is projected to an anonymous object whose property names are the column
                // keys the grid expects, and cast to object so the list holds a single element
                // type.
                var data = practitioners.Select(item => (object)new
                {
                    // Builds the action buttons as raw HTML; Url.Action resolves the attribute
                    // routes, giving links such as admin/practitioner/edit/42 and
                    // admin/practitioner/find-duplicates-by-id/42.
                    actions = $"<a href='{Url.Action("Edit", "AdminPractitioner", new { id = item.PractitionerId })}' class='btn btn-info btn-xs edit'><i class='fa fa-edit'></i> Edit Emails</a> " +
                    $"<a href='{Url.Action("FindDuplicatesById", "AdminPractitioner", new { id = item.PractitionerId })}' class='btn btn-warning btn-xs find-duplicates'><i class='fa fa-search'></i> Find Duplicates</a>",
                    practiceNumber = item.PracticeNumber,
                    fullName = $"{item.FirstName} {item.MiddleName} {item.LastName}".Trim().Replace("  ", " "),
                    profession = item.Trade?.ProfessionName ?? "",
                    status = item.Status?.StatusName ?? "",
                    title = item.Title?.TitleName ?? ""
                }).ToList();

                return Json(new
                {
                    draw = request.Draw,
                    recordsTotal = totalRecords,
                    recordsFiltered = filteredRecords,
                    data = data
                });
            }
            catch (System.Exception ex)
            {
                // The error reply still echoes draw and sends zero counts with an empty data list,
                // so the grid shows an empty table plus the error text instead of failing to parse
                // the reply.
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminPractitionerController));
                return Json(new
                {
                    draw = request.Draw,
                    recordsTotal = 0,
                    recordsFiltered = 0,
                    data = new List<object>(),
                    error = "An error occurred while retrieving data"
                });
            }
        }

        /// <summary>
        /// Opens the email edit form. A non-numeric id makes long.Parse throw, which the catch
        /// below turns into a redirect to the list.
        /// </summary>
        [HttpGet("edit/{id}")]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                long practitionerId = long.Parse(id);

                // Check for pending change requests
                var pendingRequests = await _changeRequest.GetByEntity("PractitionerEmail", practitionerId);
                // Blocks editing while any change request for this practitioner under the
                // "PractitionerEmail" entity type has status "Pending"; the user is sent back to
                // the list with a warning instead.
                var existingPendingRequest = pendingRequests.Find(cr => cr.Status == "Pending");

                if (existingPendingRequest != null)
                {
                    TempData["Message"] = "There is already a pending change request for this practitioner. Please wait for it to be reviewed before submitting new changes.";
                    TempData["MessageType"] = "warning";
                    return RedirectToAction("PractitionerList");
                }

                var practitioner = await _practitioner.GetPractitioner(practitionerId);
                // Emails are looked up by the practitioner's PersonId, not by the practitioner id.
                var emails = await _email.GetContactEmails(practitioner.PersonId);
                var model = new PractitionerModel
                {
                    Practitioner = practitioner,
                    Email = emails
                };
                // The ViewBags are filled last, with the practitioner's current ids so each
                // dropdown preselects its stored value.
                await SetViewBags(practitioner.StatusId, practitioner.TitleId, practitioner.ProfessionId, practitioner.GenderId);
                return View("~/Views/Admin/Practitioner/Edit.cshtml", model);
            }
            catch (Exception ex)
            {

                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminPractitionerController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("PractitionerList");
            }
        }

        /// <summary>
        /// Files a deletion request for review; nothing is deleted here.
        /// </summary>
        [HttpPost("request-delete")]
        public async Task<IActionResult> RequestDeletion(long practitionerId, string reason)
        {
            try
            {
                var practitioner = await _practitioner.GetPractitioner(practitionerId);
                // A practitioner returned with id 0 is treated the same as null, meaning not
                // found.
                if (practitioner == null || practitioner.PractitionerId == 0)
                {
                    TempData["Message"] = "Practitioner not found.";
                    TempData["MessageType"] = "error";
                    return RedirectToAction("PractitionerList");
                }

                // Check for existing pending deletion requests
                var pendingRequests = await _changeRequest.GetByEntity("Practitioner", practitionerId);
                // Only a pending request whose ChangeType is "Delete" blocks a new one; other
                // pending change requests for the same practitioner do not.
                var existingDeleteRequest = pendingRequests.Find(cr => cr.Status == "Pending" && cr.ChangeType == "Delete");

                if (existingDeleteRequest != null)
                {
                    TempData["Message"] = "There is already a pending deletion request for this practitioner.";
                    TempData["MessageType"] = "warning";
                    return RedirectToAction("PractitionerList");
                }

                // Create change request for deletion
                var changeRequest = new ChangeRequest
                {
                    EntityType = "Practitioner",
                    EntityId = practitionerId,
                    ChangeDescription = $"Request to delete duplicate practitioner: {practitioner.FirstName} {practitioner.LastName} ({practitioner.PracticeNumber}). Reason: {reason}",
                    SubmittedBy = LoggedInUser.EmailAddress,
                    CreatedBy = LoggedInUser.EmailAddress,
                    Status = "Pending",
                    SubmissionDate = DateTime.Now,
                    ChangeType = "Delete"
                };

                // Set original data for comparison
                changeRequest.SetOriginalData(practitioner);

                // Save returns the new request's id; a value above zero means it was stored, and
                // that id becomes the key of the audit entry.
                var result = await _changeRequest.Save(changeRequest);

                // The audit log is written only after a successful save, so a failed save leaves
                // no audit row and shows an error message instead.
                if (result > 0)
                {
                    // Create audit log
                    await _audit.CreateAuditLog(
                        "ChangeRequest",
                        result.ToString(),
                        new { EntityType = "Practitioner", EntityId = practitionerId, ChangeType = "DELETE_REQUEST" },
                        "DELETE_REQUEST",
                        LoggedInUser.EmailAddress
                    );

                    TempData["Message"] = "Deletion request has been submitted for approval.";
                    TempData["MessageType"] = "success";
                }
                else
                {
                    TempData["Message"] = "Failed to submit deletion request.";
                    TempData["MessageType"] = "error";
                }

                return RedirectToAction("PractitionerList");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminPractitionerController));
                TempData["Message"] = SystemMessages.Message.ErrorMessage;
                TempData["MessageType"] = "error";
                return RedirectToAction("PractitionerList");
            }
        }
        /// <summary>
        /// Lists likely duplicates of one practitioner. Candidates are added in four passes, and
        /// each later pass skips a practitioner an earlier pass already listed, so the earlier
        /// pass's score and reason win.
        /// </summary>
        [HttpGet("find-duplicates-by-id/{id}")]
        public async Task<IActionResult> FindDuplicatesById(string id)
        {
            try
            {
                long practitionerId = long.Parse(id);
                var sourcePractitioner = await _practitioner.GetPractitioner(practitionerId);

                // Unlike RequestDeletion, only null counts as not found here.
                if (sourcePractitioner == null)
                {
                    TempData["Message"] = "Practitioner not found.";
                    TempData["MessageType"] = "error";
                    return RedirectToAction("PractitionerList");
                }

                // Find potential duplicates
                var allPractitioners = await _practitioner.GetAllByStatus((int)Status.Active);
                var duplicates = new List<DuplicatePractitionerViewModel>();

                // Match by name (case-insensitive contains)
                var nameMatches = allPractitioners.Where(p =>
                    p.PractitionerId != practitionerId && // Exclude self
                    ((!string.IsNullOrEmpty(p.FirstName) && !string.IsNullOrEmpty(sourcePractitioner.FirstName) && p.FirstName.ToLower().Contains(sourcePractitioner.FirstName.ToLower())) ||
                     (!string.IsNullOrEmpty(p.LastName) && !string.IsNullOrEmpty(sourcePractitioner.LastName) && p.LastName.ToLower().Contains(sourcePractitioner.LastName.ToLower()))
                    )).ToList();

                foreach (var practitioner in nameMatches)
                {
                    var similarity = CalculateSimilarity(sourcePractitioner, practitioner);

                    // Scores come from CalculateSimilarity; for example three equal names with
                    // nothing else comparable give 3 * 100 / 4 = 75 and pass, while two equal
                    // names alone give 2 * 100 / 3 = 66 and are dropped.
                    if (similarity >= 70) // Only show potential duplicates with 70% or higher similarity
                    {
                        duplicates.Add(new DuplicatePractitionerViewModel
                        {
                            PrimaryPractitioner = sourcePractitioner,
                            DuplicatePractitioner = practitioner,
                            SimilarityScore = similarity,
                            MatchReason = GetMatchReason(sourcePractitioner, practitioner)
                        });
                    }
                }

                // Also find matches by practice number
                if (!string.IsNullOrEmpty(sourcePractitioner.PracticeNumber))
                {
                    // Exact practice number match, ignoring case; these candidates bypass the 70
                    // threshold and get a fixed score of 90.
                    var practiceMatches = allPractitioners.Where(p =>
                    p.PractitionerId != practitionerId &&
                    !string.IsNullOrEmpty(p.PracticeNumber) &&
                    p.PracticeNumber.ToLower() == sourcePractitioner.PracticeNumber.ToLower()
                ).ToList();

                    foreach (var practitioner in practiceMatches)
                    {
                        // Skips any practitioner the name pass already added, so a name match
                        // keeps its calculated score even when the practice numbers are equal.
                        if (!duplicates.Any(d => d.DuplicatePractitioner.PractitionerId == practitioner.PractitionerId))
                        {
                            duplicates.Add(new DuplicatePractitionerViewModel
                            {
                                PrimaryPractitioner = sourcePractitioner,
                                DuplicatePractitioner = practitioner,
                                SimilarityScore = 90,
                                MatchReason = "Same practice number: " + practitioner.PracticeNumber
                            });
                        }
                    }
                }
                // All contact emails are loaded once, and both the source's own emails and the
                // matches are filtered from this one list in memory.
                var allEmails = await _email.GetAllContactEmails();

                var emails = allEmails.Where(e => e.PersonId == sourcePractitioner.PersonId).ToList();
                foreach (var email in emails)
                {
                    var matchingPersonIds = allEmails
    .Where(e => e.PersonId != sourcePractitioner.PersonId &&
                !string.IsNullOrEmpty(e.EmailAddress) &&
                !string.IsNullOrEmpty(email.EmailAddress) &&
                e.EmailAddress.ToLower() == email.EmailAddress.ToLower())
    .Select(e => e.PersonId)
    .Distinct() // Ensure unique PersonIds
    .ToList();

                    foreach (var matchingPersonId in matchingPersonIds)
                    {
                        // Maps a person back to a practitioner through the active list; a person
                        // with no active practitioner is dropped, and when several practitioners
                        // share the PersonId only the first is used.
                        var matchingPractitioner = allPractitioners.FirstOrDefault(p => p.PersonId == matchingPersonId);
                        if (matchingPractitioner != null && !duplicates.Any(d => d.DuplicatePractitioner.PractitionerId == matchingPractitioner.PractitionerId))
                        {
                            // Email matches score 85, between practice number (90) and phone (80),
                            // and the reason names the shared address.
                            duplicates.Add(new DuplicatePractitionerViewModel
                            {
                                PrimaryPractitioner = sourcePractitioner,
                                DuplicatePractitioner = matchingPractitioner,
                                SimilarityScore = 85,
                                MatchReason = $"Same email address: {email.EmailAddress}"
                            });
                        }
                    }
                }
                // Phones get the same treatment as emails, with the number normalized before
                // comparison.
                var allPhones = await _phone.GetAllContactPhones();

                var sourcePhones = allPhones.Where(p => p.PersonId == sourcePractitioner.PersonId).ToList();
                foreach (var phone in sourcePhones)
                {
                    // Removes spaces and hyphens only, so "012 345-6789" and "0123456789" match,
                    // but brackets, dots or a country prefix still make numbers differ. A null
                    // number gives null and is skipped.
                    var normalizedPhone = phone.PhoneNumber?.Replace(" ", "").Replace("-", "");
                    if (!string.IsNullOrEmpty(normalizedPhone))
                    {
                        var matchingPersonIds = allPhones
                            .Where(p => p.PersonId != sourcePractitioner.PersonId &&
                                        !string.IsNullOrEmpty(p.PhoneNumber) &&
                                        p.PhoneNumber.Replace(" ", "").Replace("-", "") == normalizedPhone)
                            .Select(p => p.PersonId)
                            .Distinct()
                            .ToList();

                        foreach (var matchingPersonId in matchingPersonIds)
                        {
                            var matchingPractitioner = allPractitioners.FirstOrDefault(p => p.PersonId == matchingPersonId);
                            if (matchingPractitioner != null && !duplicates.Any(d => d.DuplicatePractitioner.PractitionerId == matchingPractitioner.PractitionerId))
                            {
                                duplicates.Add(new DuplicatePractitionerViewModel
                                {
                                    PrimaryPractitioner = sourcePractitioner,
                                    DuplicatePractitioner = matchingPractitioner,
                                    SimilarityScore = 80,
                                    MatchReason = $"Same phone number: {phone.PhoneNumber}"
                                });
                            }
                        }
                    }
                }


                // The view gets the source id separately, because the list is empty when no
                // duplicates were found.
                ViewBag.SourcePractitionerId = practitionerId;
                return View("~/Views/Admin/Practitioner/Duplicates.cshtml", duplicates);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminPractitionerController));
                TempData["Message"] = SystemMessages.Message.ErrorMessage;
                TempData["MessageType"] = "error";
                return RedirectToAction("PractitionerList");
            }
        }

        /// <summary>
        /// Returns one email as JSON. An id that is not a GUID, or no matching email, both end in
        /// the catch and give success false.
        /// </summary>
        [HttpGet("practitioner-email/{practitionerId}/{emailId}")]
        public async Task<JsonResult> GetPractitionerEmail(long practitionerId, string emailId)
        {
            try
            {
                var emailGuid = Guid.Parse(emailId);
                // The practitioner id from the route is passed straight to GetContactEmails,
                // whereas Edit passes the practitioner's PersonId to the same method.
                var emails = await _email.GetContactEmails(practitionerId);
                var email = emails.FirstOrDefault(e => e.EmailId == emailGuid);

                if (email == null)
                {
                    // Throwing here routes a missing email through the same log-and-fail path as a
                    // parse error.
                    throw new Exception("Email not found");
                }

                return Json(new { success = true, email = email });
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminPractitionerController));
                return Json(new { success = false });
            }
        }

        /// <summary>
        /// Lists pending practitioner deletion requests for review.
        /// </summary>
        [HttpGet("deletion-requests")]
        public async Task<IActionResult> DeletionRequests()
        {
            try
            {
                _logger.LogInformation("DeletionRequests started");
                var allChanges = await _changeRequest.GetByStatus("Pending");

                var viewModel = new List<ChangeRequestViewModel>();

                if (allChanges != null)
                {
                    // Narrows the pending requests to those with EntityType "Practitioner" and
                    // ChangeType "Delete", the same values RequestDeletion writes.
                    var deletionRequests = allChanges.FindAll(cr => cr.EntityType == "Practitioner" && cr.ChangeType == "Delete");
                    _logger.LogInformation("Found {Count} practitioner deletion requests", deletionRequests?.Count ?? 0);

                    if (deletionRequests != null && deletionRequests.Count > 0)
                    {
                        foreach (var request in deletionRequests)
                        {
                            // Get practitioner name for display
                            var practitioner = await _practitioner.GetPractitioner(request.EntityId);
                            string entityName = practitioner != null
                                ? $"{practitioner.FirstName} {practitioner.MiddleName} {practitioner.LastName}".Trim().Replace("  ", " ")
                                : "Unknown Practitioner";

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
                    }
                }

                return View("~/Views/Admin/Practitioner/DeletionRequests.cshtml", viewModel);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminPractitionerController));
                TempData["Message"] = SystemMessages.Message.ErrorMessage;
                TempData["MessageType"] = "error";
                return RedirectToAction("PractitionerList");
            }
        }

        /// <summary>
        /// Same as DeletionRequests except that no ChangeType filter is applied, so every pending
        /// practitioner request, deletions included, appears here.
        /// </summary>
        [HttpGet("pending-changes")]
        public async Task<IActionResult> PendingChanges()
        {
            try
            {
                _logger.LogInformation("PendingChanges started - including deletion requests");
                var pendingChanges = await _changeRequest.GetByStatus("Pending");

                var viewModel = new List<ChangeRequestViewModel>();

                if (pendingChanges != null)
                {
                    // Filter for Practitioner entity changes
                    var practitionerChanges = pendingChanges.FindAll(cr => cr.EntityType == "Practitioner");
                    _logger.LogInformation("Found {Count} pending practitioner change requests", practitionerChanges?.Count ?? 0);

                    if (practitionerChanges != null && practitionerChanges.Count > 0)
                    {
                        foreach (var request in practitionerChanges)
                        {
                            // Get practitioner name for display
                            var practitioner = await _practitioner.GetPractitioner(request.EntityId);
                            string entityName = practitioner != null
                                ? $"{practitioner.FirstName} {practitioner.MiddleName} {practitioner.LastName}".Trim().Replace("  ", " ")
                                : "Unknown Practitioner";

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
                    }
                }

                return View("~/Views/Admin/Practitioner/PendingChanges.cshtml", viewModel);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminPractitionerController));
                TempData["Message"] = SystemMessages.Message.ErrorMessage;
                TempData["MessageType"] = "error";
                return RedirectToAction("PractitionerList");
            }
        }

        /// <summary>
        /// Scores two practitioners from 0 to 100 on the fields both have. Each field present on
        /// both sides adds 1 to maxScore, and each equal field adds 1 to score, except practice
        /// number, which adds 2.
        /// </summary>
        private int CalculateSimilarity(Practitioner p1, Practitioner p2)
        {
            int score = 0;
            int maxScore = 0;

            // Compare first name
            if (!string.IsNullOrEmpty(p1.FirstName) && !string.IsNullOrEmpty(p2.FirstName))
            {
                // A field missing on either side is left out of both counts, so sparse records are
                // judged only on what they share.
                maxScore++;
                if (p1.FirstName.Equals(p2.FirstName, StringComparison.OrdinalIgnoreCase)) score++;
            }

            // Compare middle name
            if (!string.IsNullOrEmpty(p1.MiddleName) && !string.IsNullOrEmpty(p2.MiddleName))
            {
                maxScore++;
                if (p1.MiddleName.Equals(p2.MiddleName, StringComparison.OrdinalIgnoreCase)) score++;
            }

            // Compare last name
            if (!string.IsNullOrEmpty(p1.LastName) && !string.IsNullOrEmpty(p2.LastName))
            {
                maxScore++;
                if (p1.LastName.Equals(p2.LastName, StringComparison.OrdinalIgnoreCase)) score++;
            }

            // Compare date of birth
            if (p1.DateOfBirth.HasValue && p2.DateOfBirth.HasValue)
            {
                maxScore++;
                if (p1.DateOfBirth.Value.Date == p2.DateOfBirth.Value.Date) score++;
            }

            // Compare title
            if (p1.TitleId.HasValue && p2.TitleId.HasValue)
            {
                maxScore++;
                // Title, gender and profession are compared by id, and a profession id of zero or
                // less counts as absent.
                if (p1.TitleId.Value == p2.TitleId.Value) score++;
            }

            // Compare gender
            if (p1.GenderId.HasValue && p2.GenderId.HasValue)
            {
                maxScore++;
                if (p1.GenderId.Value == p2.GenderId.Value) score++;
            }

            // Compare profession
            if (p1.ProfessionId > 0 && p2.ProfessionId > 0)
            {
                maxScore++;
                if (p1.ProfessionId == p2.ProfessionId) score++;
            }

            // Compare practice number
            if (!string.IsNullOrEmpty(p1.PracticeNumber) && !string.IsNullOrEmpty(p2.PracticeNumber))
            {
                maxScore++;
                // A practice number mismatch still adds 1 to maxScore but nothing to score.
                if (p1.PracticeNumber.Equals(p2.PracticeNumber, StringComparison.OrdinalIgnoreCase)) score += 2; // Weight practice number more heavily
            }

            // The divisor is always maxScore + 1, whether or not the practice number was compared,
            // and integer division truncates. With all eight fields equal: score 9, maxScore 8,
            // 900 / 9 = 100. With seven equal and no practice number: 700 / 8 = 87. No comparable
            // fields gives 0.
            return maxScore == 0 ? 0 : (score * 100) / (maxScore + 1); // Add 1 to account for practice number double weighting
        }

        /// <summary>
        /// Builds a readable list of the exact matches between two practitioners, joined with ", ",
        /// for example "Same name, Same profession". It returns an empty string when nothing
        /// matches exactly, which can happen for name-pass candidates that matched only by
        /// substring.
        /// </summary>
        private string GetMatchReason(Practitioner p1, Practitioner p2)
        {
            List<string> reasons = new List<string>();

            // Check name match
            if (string.Equals(p1.FirstName, p2.FirstName, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(p1.LastName, p2.LastName, StringComparison.OrdinalIgnoreCase))
            {
                reasons.Add("Same name");
            }

            // Check date of birth
            if (p1.DateOfBirth.HasValue && p2.DateOfBirth.HasValue &&
                p1.DateOfBirth.Value.Date == p2.DateOfBirth.Value.Date)
            {
                reasons.Add("Same date of birth");
            }

            // Check practice number
            if (!string.IsNullOrEmpty(p1.PracticeNumber) && string.Equals(p1.PracticeNumber, p2.PracticeNumber, StringComparison.OrdinalIgnoreCase))
            {
                reasons.Add("Same practice number");
            }

            // Check profession
            if (p1.ProfessionId > 0 && p2.ProfessionId > 0 && p1.ProfessionId == p2.ProfessionId)
            {
                reasons.Add("Same profession");
            }

            return string.Join(", ", reasons);
        }
    }
}
