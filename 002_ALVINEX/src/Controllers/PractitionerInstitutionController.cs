/*
 * Turns requests to link, de-link, remove or change the primary-contact status of practitioners at
 * institutions into ChangeRequest records that wait for approval, without changing the links
 * themselves. Each POST action parses its ids and looks up the practitioner and institution
 * through the business-layer services. It builds a readable description and an original or
 * proposed data snapshot, then saves the request. Audit rows are written through the private
 * helpers only when the save returns a positive id. Every action answers with a JSON object of
 * success and message. The signed-in user's email, read through LoggedInUser from the current HTTP
 * context, stamps each request and audit row.
 */
using AutoMapper;
using TALTETRA;
using TALTETRA.Dto;
using TALTETRA.Security;
using ALVINEX.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Text;
using System.Text.Json;

namespace ALVINEX.Controllers
{
    /// <summary>
    /// Every action needs an authenticated caller, since each one reads the user's email through
    /// LoggedInUser to stamp the request.
    /// </summary>
    [Authorize]
    public class PractitionerInstitutionController : Controller
    {
        private readonly IMapper _mapper;
        private readonly ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        /// <summary>
        /// Used only in Delete, for a GetInstitutions call made after the request is saved.
        /// </summary>
        private readonly IPractitionerInstitutionBL _practInst;
        private readonly IPractitionerBL _practitioner;
        private readonly IInstitutionBL _institution;
        /// <summary>
        /// Reached only through the three private audit helpers at the bottom of the class.
        /// </summary>
        private readonly IAuditLogBL _audit;
        private readonly ILogger<PractitionerInstitutionController> _logger;
        /// <summary>
        /// Save returns the new request's id, and every caller here treats a value of 0 or less as
        /// a failed save that writes no audit rows.
        /// </summary>
        private readonly IChangeRequestBL _changeRequest;

        public PractitionerInstitutionController(
            ILoginSessionBL user,
            IHttpContextAccessor httpContext,
            IPractitionerInstitutionBL practInst,
            IPractitionerBL practitioner,
            IInstitutionBL institution,
            IMapper mapper,
            IAuditLogBL audit,
            ILogger<PractitionerInstitutionController> logger,
            IChangeRequestBL changeRequest)
        {
            _user = user;
            _mapper = mapper;
            _logger = logger;
            _practInst = practInst;
            _practitioner = practitioner;
            _institution = institution;
            _audit = audit;
            _httpContext = httpContext;
            _changeRequest = changeRequest;
        }

        /// <summary>
        /// Submits a request to remove one existing practitioner–institution link. id is the link
        /// row's id and pid the practitioner id, both strings parsed to long. A non-numeric value
        /// throws FormatException, and the catch turns it into the generic error JSON. The
        /// request's EntityId is the link row id and its ChangeType is DeleteLink, unlike
        /// RemovePractitioner, which keys by the institution id.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Delete(string id, string pid, int institutionId)
        {
            try
            {
                long practitionerId = long.Parse(pid);
                long practitionerInstitutionId = long.Parse(id);

                //Get institution and practitioners
                var dbInstitution = await _institution.GetById(institutionId);

                var dbPractitioner = await _practitioner.GetPractitioner(practitionerId);

                // Create a change request for de-linking the practitioner from the institution
                var changeRequest = new ChangeRequest
                {
                    EntityType = "PractitionerInstitution",
                    EntityId = practitionerInstitutionId,
                    ChangeType = "DeleteLink",
                    SubmittedBy = LoggedInUser.EmailAddress,
                    CreatedBy = LoggedInUser.EmailAddress,
                    ChangeDescription = $"De-link practitioner {dbPractitioner.FirstName} {dbPractitioner.LastName} ({dbPractitioner.PracticeNumber}) from institution {dbInstitution.InstitutionName} ({dbInstitution.RegistrationNumber})"
                };
                // A de-link fills only OriginalData, with a snapshot of the link being removed and
                // no proposed data. The link actions do the opposite and fill only ProposedData.
                changeRequest.SetOriginalData(new
                {
                    PractitionerId = practitionerId,
                    PractitionerInstitutionId = practitionerInstitutionId,
                    InstitutionId = institutionId,
                    PractitionerName = $"{dbPractitioner.FirstName} {dbPractitioner.LastName}",
                    PracticeNumber = dbPractitioner.PracticeNumber,
                    InstitutionName = dbInstitution.InstitutionName,
                    RegistrationNumber = dbInstitution.RegistrationNumber
                });

                // A positive result is the saved request's id. Any other value skips both audit
                // rows and returns the failure message.
                var cr = await _changeRequest.Save(changeRequest);
                if (cr > 0)
                {
                    // Create audit log for the request
                    await auditPractitionerInstitution(practitionerId.ToString(), "REQUEST-DE-LINK", dbInstitution);
                    await auditPractitionerInstitution(institutionId.ToString(), "REQUEST-DE-LINK", dbPractitioner);

                    // Refresh the practitioner's institutions
                    var practitionerInstitutions = await _practInst.GetInstitutions(practitionerId);

                    return Json(new { success = true, message = "De-linking request has been submitted for approval" });
                }

                // If the change request failed to save
                return Json(new { success = false, message = "Failed to submit the de-linking request" });

            }
            catch (Exception e)
            {
                // Logs the exception with the shared event id. The client only receives a fixed
                // message and never the exception text.
                _logger.LogError(Startup.EventId, e, "PractitionerInstitutionController");
                return Json(new { success = false, message = "An error occurred while processing your request" });
            }
        }

        /// <summary>
        /// Resolves the session user again on every read, so a single action calls GetUser several
        /// times. It throws InvalidOperationException when there is no current HttpContext, as
        /// outside a request.
        /// </summary>
        private LoginSession LoggedInUser
        {
            get
            {
                if (_httpContext.HttpContext == null)
                    throw new InvalidOperationException("HttpContext is null");
                return _user.GetUser(_httpContext.HttpContext);
            }
        }

        /// <summary>
        /// Builds one &lt;Item&gt;&lt;Id&gt;…&lt;/Id&gt;&lt;/Item&gt; per string, in list order,
        /// wrapped in &lt;Items&gt;. SecurityElement.Escape turns &amp;, &lt;, &gt;, quotes and
        /// apostrophes into entities, so for ["5", "a&lt;b"] the result is
        /// &lt;Items&gt;&lt;Item&gt;&lt;Id&gt;5&lt;/Id&gt;&lt;/Item&gt;&lt;Item&gt;&lt;Id&gt;a&amp;lt;b&lt;/Id&gt;&lt;/Item&gt;&lt;/Items&gt;.
        /// An empty list gives &lt;Items&gt;&lt;/Items&gt;.
        /// </summary>
        private static string GetDataXml(List<string> data)
        {
            StringBuilder strXml = new StringBuilder();
            strXml.Append("<Items>");
            foreach (string item in data)
            {
                strXml.Append(string.Format("<Item><Id>{0}</Id></Item>", System.Security.SecurityElement.Escape(item)));
            }
            strXml.Append("</Items>");
            return strXml.ToString();
        }

        /// <summary>
        /// Links one practitioner to several institutions and saves a separate LinkPractitioners
        /// request for each institution instead of one combined request. input is JSON for
        /// PractitionerInstitutionDto. A JSON literal null gets the Invalid request reply, while
        /// malformed JSON throws JsonException into the catch.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SaveInstitutions(string input)
        {
            try
            {
                PractitionerInstitutionDto? practInst = JsonSerializer.Deserialize<PractitionerInstitutionDto>(input);
                if (practInst != null)
                {
                    string dataXml = GetDataXml(practInst.InstitutionList);
                    practInst.DataXml = dataXml;
                    practInst.CreatedBy = LoggedInUser.EmailAddress;

                    //Get practitioner
                    var dbPractitioner = await _practitioner.GetPractitioner(practInst.PractitionerId);

                    // Track change request IDs
                    List<long> changeRequestIds = new List<long>();

                    // For each institution, create a change request
                    foreach (string instId in practInst.InstitutionList)
                    {
                        // Blank entries are skipped. A non-blank id that is not an integer makes
                        // int.Parse throw, which ends the loop in the catch. Requests saved for
                        // earlier ids in the list stay saved.
                        if (!string.IsNullOrEmpty(instId))
                        {
                            // Get institution details
                            var institution = await _institution.GetById(int.Parse(instId));
                            // A null result or an InstitutionId of 0 marks an unknown institution.
                            // It is skipped without a message and adds nothing to
                            // changeRequestIds.
                            if (institution != null && institution.InstitutionId != 0)
                            {
                                // Create a change request for linking the practitioner to the institution
                                var changeRequest = new ChangeRequest
                                {
                                    EntityType = "PractitionerInstitution",
                                    EntityId = institution.InstitutionId, // We link to institution as the main entity
                                    ChangeType = "LinkPractitioners",
                                    SubmittedBy = LoggedInUser.EmailAddress,
                                    CreatedBy = LoggedInUser.EmailAddress,
                                    ChangeDescription = $"Link practitioner {dbPractitioner.FirstName} {dbPractitioner.LastName} ({dbPractitioner.PracticeNumber}) to institution: {institution.InstitutionName} ({institution.RegistrationNumber})"
                                };
                                // The proposed data has the same shape as the batch request built
                                // in SavePractioners, with InstitutionId, PractitionerList and
                                // PractitionerDetails, but holds a single practitioner. Both paths
                                // therefore produce LinkPractitioners requests keyed by
                                // institution in the same form.
                                var practitionerDetails = new List<object>();
                                practitionerDetails.Add(new
                                {
                                    PractitionerId = dbPractitioner.PractitionerId,
                                    PractitionerName = $"{dbPractitioner.FirstName} {dbPractitioner.LastName}",
                                    PracticeNumber = dbPractitioner.PracticeNumber
                                });
                                // Store all the data needed to create the link in proposed data
                                changeRequest.SetProposedData(new
                                {
                                    InstitutionId = institution.InstitutionId,
                                    InstitutionName = institution.InstitutionName,
                                    RegistrationNumber = institution.RegistrationNumber,
                                    PractitionerList = new List<string> { dbPractitioner.PractitionerId.ToString() },
                                    PractitionerDetails = practitionerDetails,
                                    CreatedBy = LoggedInUser.EmailAddress
                                });

                                // Save the change request
                                var cr = await _changeRequest.Save(changeRequest);
                                if (cr > 0)
                                {
                                    // Only saved ids are collected, and the list is used only to
                                    // choose the final reply.
                                    changeRequestIds.Add(cr);

                                    // Create audit log for the request
                                    await auditPractitionerInstitution(practInst.PractitionerId.ToString(), "REQUEST-LINK", institution);
                                    // Keys the audit row by the raw list string rather than by the
                                    // looked-up id. For example, "007" is recorded as "007"
                                    // although the institution found is 7.
                                    await auditPractitionerInstitution(instId, "REQUEST-LINK", dbPractitioner);
                                }
                            }
                        }
                    }

                    // Partial success counts as success. With three ids where one institution is
                    // unknown, two requests save and the reply is success. The failure message
                    // appears only when no request saved.
                    if (changeRequestIds.Count > 0)
                    {
                        return Json(new { success = true, message = "Request to link institutions has been submitted for approval" });
                    }

                    return Json(new { success = false, message = "Failed to submit the linking request" });
                }

                return Json(new { success = false, message = "Invalid request" });

            }
            catch (Exception e)
            {
                _logger.LogError(Startup.EventId, e, "PractitionerInstitutionController");
                return Json(new { success = false, message = SystemMessages.Message.ErrorMessage });
            }
        }

        /// <summary>
        /// Links several practitioners to one institution with a single combined request, keyed by
        /// the institution id. Practitioners are looked up twice: once to build the description and
        /// details, and again after the save for one audit row each.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SavePractioners(string input)
        {
            try
            {
                InstitutionPractitionerDto? practInst = JsonSerializer.Deserialize<InstitutionPractitionerDto>(input);
                if (practInst != null)
                {
                    practInst.CreatedBy = LoggedInUser.EmailAddress;

                    //Get institution and practitioners
                    var institution = await _institution.GetById(practInst.InstitutionId);
                    List<string> practitionerNames = new List<string>();
                    List<object> practitionerDetails = new List<object>();

                    // Blank and unknown ids are left out of the names and details. PractitionerList
                    // below still stores the full raw list, so the two lists can differ in length.
                    foreach (string id in practInst.PractitionerList)
                    {
                        if (!string.IsNullOrEmpty(id))
                        {
                            // Nothing has been saved yet at this point, so a non-numeric id that
                            // makes int.Parse throw abandons the whole call in the catch with no
                            // request stored.
                            var dbPractitioner = await _practitioner.GetPractitioner(int.Parse(id));
                            if (dbPractitioner != null && dbPractitioner.PractitionerId != 0)
                            {
                                practitionerNames.Add($"{dbPractitioner.FirstName} {dbPractitioner.LastName} ({dbPractitioner.PracticeNumber})");
                                practitionerDetails.Add(new
                                {
                                    PractitionerId = dbPractitioner.PractitionerId,
                                    PractitionerName = $"{dbPractitioner.FirstName} {dbPractitioner.LastName}",
                                    PracticeNumber = dbPractitioner.PracticeNumber
                                });
                            }
                        }
                    }

                    // Create a change request for linking practitioners to the institution
                    var changeRequest = new ChangeRequest
                    {
                        EntityType = "PractitionerInstitution",
                        EntityId = practInst.InstitutionId, // We link to institution as the main entity
                        ChangeType = "LinkPractitioners",
                        SubmittedBy = LoggedInUser.EmailAddress,
                        CreatedBy = LoggedInUser.EmailAddress,
                        ChangeDescription = $"Link practitioners ({string.Join(", ", practitionerNames)}) to institution {institution.InstitutionName} ({institution.RegistrationNumber})"
                    };

                    // Store all the data needed to create the link in proposed data
                    changeRequest.SetProposedData(new
                    {
                        InstitutionId = practInst.InstitutionId,
                        InstitutionName = institution.InstitutionName,
                        RegistrationNumber = institution.RegistrationNumber,
                        PractitionerList = practInst.PractitionerList,
                        PractitionerDetails = practitionerDetails,
                        CreatedBy = LoggedInUser.EmailAddress
                    });

                    // Save the change request
                    var cr = await _changeRequest.Save(changeRequest);
                    // Audit rows are written only after a successful save, so a failed save leaves
                    // no REQUEST-LINK rows.
                    if (cr > 0)
                    {
                        // Create audit log for the request
                        foreach (string id in practInst.PractitionerList)
                        {
                            if (!string.IsNullOrEmpty(id))
                            {
                                // Each non-blank id is fetched again for its audit row. The row is
                                // keyed by the institution id under the InstitutionPractioner
                                // table name.
                                var dbPractitioner = await _practitioner.GetPractitioner(int.Parse(id));
                                await auditInstitutionPractitioner(practInst.InstitutionId.ToString(), "REQUEST-LINK", dbPractitioner);
                            }
                        }

                        return Json(new { success = true, message = "Request to link practitioners has been submitted for approval" });
                    }

                    return Json(new { success = false, message = "Failed to submit the linking request" });
                }

                return Json(new { success = false, message = "Invalid request" });
            }
            catch (Exception e)
            {
                _logger.LogError(Startup.EventId, e, "PractitionerInstitutionController");
                return Json(new { success = false, message = SystemMessages.Message.ErrorMessage });
            }
        }

        /// <summary>
        /// Requests that one practitioner be removed from one institution. The request is keyed by
        /// the institution id with ChangeType RemovePractitioner and carries only OriginalData. On
        /// success it writes a single audit row keyed by the institution, whereas Delete writes
        /// two.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> RemovePractitioner(int institutionId, int practitionerId)
        {
            try
            {
                //Get institution and practitioners
                var dbInstitution = await _institution.GetById(institutionId);

                var dbPractitioner = await _practitioner.GetPractitioner(practitionerId);

                // Create change request data
                var changeRequest = new ChangeRequest
                {
                    EntityType = "PractitionerInstitution",
                    EntityId = institutionId,
                    ChangeType = "RemovePractitioner",
                    SubmittedBy = LoggedInUser.EmailAddress,
                    CreatedBy = LoggedInUser.EmailAddress,
                    ChangeDescription = $"Remove practitioner {dbPractitioner.FirstName} {dbPractitioner.LastName} ({dbPractitioner.PracticeNumber}) from institution {dbInstitution.InstitutionName} ({dbInstitution.RegistrationNumber})"
                };

                changeRequest.SetOriginalData(new
                {
                    PractitionerId = practitionerId,
                    InstitutionId = institutionId,
                    PractitionerName = $"{dbPractitioner.FirstName} {dbPractitioner.LastName}",
                    PracticeNumber = dbPractitioner.PracticeNumber,
                    InstitutionName = dbInstitution.InstitutionName,
                    RegistrationNumber = dbInstitution.RegistrationNumber
                });

                var cr = await _changeRequest.Save(changeRequest);
                if (cr > 0)
                {
                    // Create audit log for the request
                    await auditInstitutionPractitioner(institutionId.ToString(), "REQUEST-DE-LINK", dbPractitioner);
                    return Json(new { success = true, message = "Request to remove practitioner has been submitted for approval" });
                }
                return Json(new { success = false, message = "Failed to submit the request to remove practitioner" });
            }
            catch (Exception e)
            {
                _logger.LogError(Startup.EventId, e, "PractitionerInstitutionController");
                return Json(new { success = false, message = SystemMessages.Message.ErrorMessage });
            }
        }

        /// <summary>
        /// Requests a change of primary-contact status for one practitioner at one institution.
        /// isPrimaryContact is the target state: true gives PromoteToPrimaryContact and false gives
        /// DemoteFromPrimaryContact. The EntityType is PractitionersInCharge, the same one
        /// SavePractitionersInCharge uses.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> UpdatePractitionerStatus(int institutionId, int practitionerId, bool isPrimaryContact)
        {
            try
            {
                //Get institution and practitioners 
                var dbInstitution = await _institution.GetById(institutionId);

                var dbPractitioner = await _practitioner.GetPractitioner(practitionerId);

                // Create change request data
                var changeType = "PromoteToPrimaryContact";
                if (isPrimaryContact == false)
                {
                    changeType = "DemoteFromPrimaryContact";
                }


                var description = isPrimaryContact ? $"Promote practitioner {dbPractitioner.FirstName} {dbPractitioner.LastName} ({dbPractitioner.PracticeNumber}) to primary contact for institution {dbInstitution.InstitutionName} ({dbInstitution.RegistrationNumber})" : $"Demote practitioner {dbPractitioner.FirstName} {dbPractitioner.LastName} ({dbPractitioner.PracticeNumber}) from primary contact for institution {dbInstitution.InstitutionName} ({dbInstitution.RegistrationNumber})";

                var changeRequest = new ChangeRequest
                {
                    EntityType = "PractitionersInCharge",
                    EntityId = institutionId,
                    ChangeType = changeType,
                    SubmittedBy = LoggedInUser.EmailAddress,
                    CreatedBy = LoggedInUser.EmailAddress,
                    ChangeDescription = description
                };
                // The original state is taken as the opposite of the requested one and is not read
                // from storage. With isPrimaryContact true, OriginalData records IsPrimaryContact
                // false and ProposedData records true.
                changeRequest.SetOriginalData(new
                {
                    PractitionerId = practitionerId,
                    InstitutionId = institutionId,
                    IsPrimaryContact = !isPrimaryContact,
                    PractitionerName = $"{dbPractitioner.FirstName} {dbPractitioner.LastName}",
                    PracticeNumber = dbPractitioner.PracticeNumber,
                    InstitutionName = dbInstitution.InstitutionName,
                    RegistrationNumber = dbInstitution.RegistrationNumber
                });
                changeRequest.SetProposedData(new
                {
                    PractitionerId = practitionerId,
                    InstitutionId = institutionId,
                    IsPrimaryContact = isPrimaryContact,
                    PractitionerName = $"{dbPractitioner.FirstName} {dbPractitioner.LastName}",
                    PracticeNumber = dbPractitioner.PracticeNumber,
                    InstitutionName = dbInstitution.InstitutionName,
                    RegistrationNumber = dbInstitution.RegistrationNumber
                });

                var cr = await _changeRequest.Save(changeRequest);
                if (cr > 0)
                {
                    // Create audit log for the request
                    var auditAction = isPrimaryContact ? "REQUEST-PROMOTE-TO-INCHARGE" : "REQUEST-DEMOTE-FROM-INCHARGE";
                    await auditInstitutionPractitioner(institutionId.ToString(), auditAction, dbPractitioner);
                    return Json(new { success = true, message = isPrimaryContact ? "Request to promote practitioner to primary contact has been submitted for approval" : "Request to demote practitioner from primary contact has been submitted for approval" });
                }
                return Json(new { success = false, message = "Failed to submit the status update request" });
            }
            catch (Exception e)
            {
                _logger.LogError(Startup.EventId, e, "PractitionerInstitutionController");
                return Json(new { success = false, message = SystemMessages.Message.ErrorMessage });
            }
        }

        /// <summary>
        /// Sets several practitioners in charge of one institution through a single
        /// SetPractitionersInCharge request. It follows SavePractioners step for step, adds
        /// SetAsInCharge = true to the proposed data, and audits each non-blank id as
        /// REQUEST-PROMOTE-TO-INCHARGE.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SavePractitionersInCharge(string input)
        {
            try
            {
                // A JSON literal null deserializes to null and gets the Invalid request reply.
                // Malformed JSON throws into the catch.
                InstitutionPractitionerDto practInst = JsonSerializer.Deserialize<InstitutionPractitionerDto>(input);
                if (practInst != null)
                {
                    practInst.CreatedBy = LoggedInUser.EmailAddress;

                    //Get institution and practitioners
                    var institution = await _institution.GetById(practInst.InstitutionId);

                    List<string> practitionerNames = new List<string>();
                    List<object> practitionerDetails = new List<object>();

                    // Unresolved ids are dropped from the names and details, but PractitionerList
                    // below keeps the raw list, blanks included.
                    foreach (string id in practInst.PractitionerList)
                    {
                        if (!string.IsNullOrEmpty(id))
                        {
                            // A non-numeric id throws here, before the request is saved, so
                            // nothing is stored for the call.
                            var practitioner = await _practitioner.GetPractitioner(int.Parse(id));
                            if (practitioner != null && practitioner.PractitionerId != 0)
                            {
                                practitionerNames.Add($"{practitioner.FirstName} {practitioner.LastName} ({practitioner.PracticeNumber})");
                                practitionerDetails.Add(new
                                {
                                    PractitionerId = practitioner.PractitionerId,
                                    PractitionerName = $"{practitioner.FirstName} {practitioner.LastName}",
                                    PracticeNumber = practitioner.PracticeNumber
                                });
                            }
                        }
                    }

                    // Create a change request for setting practitioners as in charge
                    var changeRequest = new ChangeRequest
                    {
                        EntityType = "PractitionersInCharge",
                        EntityId = practInst.InstitutionId,
                        ChangeType = "SetPractitionersInCharge",
                        SubmittedBy = LoggedInUser.EmailAddress,
                        CreatedBy = LoggedInUser.EmailAddress,
                        ChangeDescription = $"Set practitioners ({string.Join(", ", practitionerNames)}) as practitioners in charge for institution {institution.InstitutionName} ({institution.RegistrationNumber})"
                    };

                    // Store all the data needed to create the link in proposed data
                    changeRequest.SetProposedData(new
                    {
                        InstitutionId = practInst.InstitutionId,
                        InstitutionName = institution.InstitutionName,
                        RegistrationNumber = institution.RegistrationNumber,
                        PractitionerList = practInst.PractitionerList,
                        PractitionerDetails = practitionerDetails,
                        CreatedBy = LoggedInUser.EmailAddress,
                        SetAsInCharge = true
                    });

                    // Save the change request
                    var cr = await _changeRequest.Save(changeRequest);
                    if (cr > 0)
                    {
                        // Create audit log for the request
                        foreach (string id in practInst.PractitionerList)
                        {
                            if (!string.IsNullOrEmpty(id))
                            {
                                // Each practitioner is looked up again so its audit row carries
                                // the current names.
                                var practitioner = await _practitioner.GetPractitioner(int.Parse(id));
                                await auditInstitutionPractitioner(practInst.InstitutionId.ToString(), "REQUEST-PROMOTE-TO-INCHARGE", practitioner);
                            }
                        }

                        return Json(new { success = true, message = "Request to set practitioners as in charge has been submitted for approval" });
                    }

                    return Json(new { success = false, message = "Failed to submit the request for practitioners in charge" });
                }

                return Json(new { success = false, message = "Invalid request" });
            }
            catch (Exception e)
            {
                _logger.LogError(Startup.EventId, e, "PractitionerInstitutionController");
                return Json(new { success = false, message = SystemMessages.Message.ErrorMessage });
            }
        }

        /// <summary>
        /// Writes one audit row under the InstitutionPractioner table name holding the
        /// practitioner's first and last name. The value stored under the PractitionerType key is
        /// the practice number. The institution-side actions use it: SavePractioners,
        /// RemovePractitioner, UpdatePractitionerStatus and SavePractitionersInCharge.
        /// </summary>
        private async Task auditInstitutionPractitioner(string primaryKey, string action, Practitioner practitioner)
        {
            var proposedData = new
            {
                FirstName = practitioner.FirstName,
                LastName = practitioner.LastName,
                PractitionerType = practitioner.PracticeNumber
            };
            await _audit.CreateAuditLog("InstitutionPractioner", primaryKey, proposedData, action, LoggedInUser.EmailAddress);
        }

        /// <summary>
        /// Stores the same practitioner snapshot as auditInstitutionPractitioner, but under the
        /// PractitionerInstitution table name. Delete and SaveInstitutions call it with the
        /// institution id as the key.
        /// </summary>
        private async Task auditPractitionerInstitution(string primaryKey, string action, Practitioner practitioner)
        {
            var proposedData = new
            {
                FirstName = practitioner.FirstName,
                LastName = practitioner.LastName,
                PractitionerType = practitioner.PracticeNumber
            };
            await _audit.CreateAuditLog("PractitionerInstitution", primaryKey, proposedData, action, LoggedInUser.EmailAddress);
        }

        /// <summary>
        /// Overload for the other side of the link. It is keyed by the practitioner id, stores the
        /// institution's registration number and name, and logs both at information level before
        /// writing.
        /// </summary>
        private async Task auditPractitionerInstitution(string primaryKey, string action, Institution institution)
        {
            _logger.LogInformation("Institution : " + institution.RegistrationNumber + " " + institution.InstitutionName);
            // Create an anonymous object with only the data we want to keep in the audit log
            var proposedData = new
            {
                RegistrationNumber = institution.RegistrationNumber,
                InstitutionName = institution.InstitutionName
            };

            await _audit.CreateAuditLog("PractitionerInstitution", primaryKey, proposedData, action, LoggedInUser.EmailAddress);
        }
    }
}
