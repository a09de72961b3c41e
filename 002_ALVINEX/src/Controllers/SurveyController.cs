/*
 * Records a practitioner's survey answers for one of their approved certificates and reports
 * whether, and with what answers, a certificate was surveyed. SurveyForm and SubmitFullSurvey look
 * the certificate up among the practitioner's approvals from the certificate layer. The submit
 * action maps the posted answers into a SurveyResponse entity, inserts it, and then marks the
 * certificate as surveyed. Check reads that mark first and otherwise looks for a suitable method
 * on the survey service by reflection; GetSurveyResponse also uses reflection to fetch a stored
 * response. The JSON actions catch their exceptions and report failure through a success flag or a
 * false value instead of an error status.
 */
using AutoMapper;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Config;
using TALTETRA.Security;
using TALTETRA.Survey.Interfaces;
using TALTETRA.Survey.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Linq;
using SurveyEntities = TALTETRA.Survey.Entities; 

namespace ALVINEX.Controllers
{
    [Authorize]
    public class SurveyController : Controller
    {
        /// <summary>
        /// _config supplies the role id that identifies practitioners.
        /// </summary>
        private readonly IAppConfig _config;
        private readonly ISurveyBl _survey;
        private readonly ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ICertificateBL _certificate;

        public SurveyController(IAppConfig config, ISurveyBl survey, ILoginSessionBL user, IHttpContextAccessor httpContext, ICertificateBL certificate)
        {
            _config = config;
            _survey = survey;
            _user = user;
            _httpContext = httpContext;
            _certificate = certificate;
        }

        [HttpGet]
        public async Task<IActionResult> SurveyForm(int certificateId)
        {
            // The certificate is searched only among the current practitioner's approvals, so an
            // id that is not theirs gives null. The form still opens, with that id and a null
            // Certificate.
            Certificate? certificate = (await _certificate.GetAllApprovalsByPractitioner(LoggedInUser.PersonId)).FirstOrDefault(c => c.CertificateId == certificateId);

            SurveyInputModel? model = new SurveyInputModel
            {
                CertificateId = certificateId,
                Certificate = certificate
            };

            // Pass certificate data to ViewBag
            ViewBag.Certificate = certificate;

            return View(model);
        }

        [HttpGet]
        public async Task<IActionResult> Check(int certificateId)
        {
            // Starts at false, so any failure below reports the survey as not done.
            bool hasCompletedSurvey = false;  
            try
            {
                Certificate? certificate = await _certificate.GetById(certificateId);

                // The certificate's HasCompletedSurvey flag, which SubmitFullSurvey sets through
                // MarkCompleteSurvey, is checked first. The reflective lookup runs only when the
                // flag is false or the certificate is missing.
                if (certificate != null && certificate.HasCompletedSurvey)
                {
                    hasCompletedSurvey = true;
                }
                else
                {
                    hasCompletedSurvey = await CheckSurveyCompletion(certificateId);
                }
            }
            catch (Exception ex)
            {
                // The error is written to the console, not to a logger, and the response still
                // says false.
                Console.WriteLine("Error checking survey status: " + ex.Message);
                hasCompletedSurvey = false;
            }

            // Replies with a JSON object whose data property holds the flag.
            return Json(new { data = hasCompletedSurvey });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> SubmitFullSurvey(SurveyInputModel model)
        {
            try
            {
                // Only a user whose RoleId equals the configured practitioner role id may submit.
                // Anyone else gets success false in a normal JSON response.
                bool isPractitioner = _config.Security.Role.Practitioner == LoggedInUser.RoleId;
                if (!isPractitioner)
                {
                    return Json(new { success = false, message = "Unauthorized - Practitioner role required" });
                }

                // Ids of zero or less are rejected before any lookup.
                if (model.CertificateId <= 0)
                {
                    return Json(new { success = false, message = "Certificate ID is required" });
                }

                // The certificate must be among this practitioner's approvals, so another
                // practitioner's certificate is reported as not found.
                Certificate? certificate = (await _certificate.GetAllApprovalsByPractitioner(LoggedInUser.PersonId)).FirstOrDefault(c => c.CertificateId == model.CertificateId);
                if (certificate == null)
                {
                    return Json(new { success = false, message = "Certificate not found" });
                }

                // The channels are joined as strings with commas, so [1, 3] becomes "1,3". A null
                // or empty list stores null.
                string? communicationChannelsStr = model.CommunicationChannels != null && model.CommunicationChannels.Any()
                    ? string.Join(",", model.CommunicationChannels.Select(c => c.ToString()))
                    : null;

                // The dates are in UTC, SurveyType is always Internal, and CreatedBy takes the
                // session's UserName rather than its email.
                SurveyEntities.SurveyResponse? surveyResponse = new()
                {
                    CertificateId = model.CertificateId,
                    ResponseDate = DateTime.UtcNow,
                    SurveyType = "Internal", 
                    SurveyQuarter = GetCurrentQuarter(), // => Dynamically assign "Q1, Q2, Q3, Q4 based on current month
                    SurveyYear = DateTime.UtcNow.Year,

                    IsRegisteredWithTALTETRA = model.IsRegisteredWithTALTETRA,
                    VisitedOfficesThisQuarter = model.VisitedOfficesThisQuarter,
                    OfficeVisitExperience = model.OfficeVisitExperience,

                    CommunicatedWithTALTETRA = model.CommunicatedWithTALTETRA,
                    CommunicationChannels = communicationChannelsStr,
                    CommunicationExperienceRating = model.CommunicationExperienceRating,
                    ServiceSpeedRating = model.ServiceSpeedRating,
                    ServiceQualityRating = model.ServiceQualityRating,
                    CourtesyRating = model.CourtesyRating,
                    AccessibilityRating = model.AccessibilityRating,

                    ReceivesSufficientInformation = model.ReceivesSufficientInformation,
                    InformationExplanation = model.InformationExplanation,

                    LicenseApplicationEase = model.LicenseApplicationEase,
                    RequirementsClear = model.RequirementsClear,

                    FacedDelays = model.FacedDelays,
                    DelayExplanation = model.DelayExplanation,

                    HadInspectionThisQuarter = model.HadInspectionThisQuarter,
                    InspectionProfessional = model.InspectionProfessional,
                    InspectionValuable = model.InspectionValuable,

                    AreasForImprovement = model.AreasForImprovement,
                    Suggestions = model.Suggestions,
                    WillingForFutureSurveys = model.WillingForFutureSurveys,

                    CreatedBy = LoggedInUser.UserName,
                    CreatedDate = DateTime.UtcNow
                };

                // The insert runs before MarkCompleteSurvey. If the insert fails, the certificate
                // stays unmarked; if the mark fails after a good insert, the response is kept but
                // the catch reports failure.
                int surveyId = await _survey.InsertAsync(surveyResponse);

                // Mark certificate as completed
                await _certificate.MarkCompleteSurvey(model.CertificateId);

                // The certificate id is returned under the institutionId key.
                return Json(new
                {
                    success = true,
                    message = "Survey submitted successfully",
                    institutionId = certificate.CertificateId
                });
            }
            catch (Exception ex)
            {
                // The details go only to the console; the client gets a generic message.
                Console.WriteLine("Error submitting survey: " + ex.Message);
                Console.WriteLine("Stack trace: " + ex.StackTrace);
                return Json(new { success = false, message = "An error occurred while submitting the survey. Please try again." });
            }
        }

        /// <summary>
        /// Looks for a public instance method on the survey service's runtime type, trying the
        /// listed names in order with case ignored, and uses the first one whose single parameter
        /// is an int. If the call returns a Task, it is awaited and its Result is read by
        /// reflection; a bool is returned as it is. No matching method, a return that is not a
        /// Task, a Task with no Result, or any exception all give false.
        /// </summary>
        private async Task<bool> CheckSurveyCompletion(int certificateId)
        {
            try
            {
                System.Type serviceType = _survey.GetType();

                // Try possible method names
                System.Reflection.MethodInfo? method = null;
                string[] possibleMethodNames = new[]
                {
                    "HasResponseForCertificateAsync",
                    "HasResponseForInstitutionAsync",
                    "HasResponseAsync",
                    "ExistsAsync",
                    "GetByCertificateIdAsync"
                };

                foreach (string methodName in possibleMethodNames)
                {
                    // GetMethod throws AmbiguousMatchException when a name has overloads, and the
                    // catch turns that into false.
                    method = serviceType.GetMethod(methodName,
                        System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.IgnoreCase);

                    if (method != null)
                    {
                        // Check if this method accepts int parameter
                        System.Reflection.ParameterInfo[] parameters = method.GetParameters();
                        if (parameters.Length == 1 && parameters[0].ParameterType == typeof(int))
                        {
                            break;
                        }
                        method = null; // Reset if parameter doesn't match
                    }
                }

                if (method != null)
                {
                    // The certificate id is passed as a boxed argument. A method that does not
                    // return a Task makes the as-cast null, and the code falls through to false.
                    System.Threading.Tasks.Task? task = method.Invoke(_survey, new object[] { certificateId }) as System.Threading.Tasks.Task;
                    if (task != null)
                    {
                        await task.ConfigureAwait(false);
                        // Get the result from the task
                        System.Reflection.PropertyInfo? resultProperty = task.GetType().GetProperty("Result");
                        if (resultProperty != null)
                        {
                            object? result = resultProperty.GetValue(task);
                            if (result is bool boolResult)
                            {
                                return boolResult;
                            }
                            // If it's not bool, a non-null result counts as an existing survey
                            return result != null;
                        }
                    }
                }

                // If no method found, return false (no survey exists)
                return false;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Error in CheckSurveyCompletion: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Maps the current UTC month to a quarter: May gives Q2, and months 10 to 12 fall to the
        /// default Q4.
        /// </summary>
        private string GetCurrentQuarter()
        {
            int month = DateTime.UtcNow.Month;
            return month switch
            {
                >= 1 and <= 3 => "Q1",
                >= 4 and <= 6 => "Q2",
                >= 7 and <= 9 => "Q3",
                _ => "Q4"
            };
        }


        [HttpGet]
        public async Task<IActionResult> GetSurveyResponse(int certificateId)
        {
            try
            {
                // Practitioners may only read responses for certificates among their own
                // approvals; users in any other role skip this check.
                if (_config.Security.Role.Practitioner == LoggedInUser.RoleId && !(await _certificate.GetAllApprovalsByPractitioner(LoggedInUser.PersonId)).Any(c => c.CertificateId == certificateId))
                {
                    return Json(new { success = false, message = "Certificate not found" });
                }

                System.Type serviceType = _survey.GetType();

                // This looks up one exact name, matched with case, and not the list of candidates
                // that CheckSurveyCompletion tries.
                System.Reflection.MethodInfo? method = serviceType.GetMethod("GetByCertificateIdAsync",
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

                if (method != null)
                {
                    // The as-cast succeeds only when the returned task is a Task of
                    // SurveyResponse; any other return shape ends in not found. A null result that
                    // was awaited still returns success true with null data.
                    System.Threading.Tasks.Task<TALTETRA.Survey.Entities.SurveyResponse>? task = method.Invoke(_survey, new object[] { certificateId }) as System.Threading.Tasks.Task<TALTETRA.Survey.Entities.SurveyResponse>;
                    if (task != null)
                    {
                        TALTETRA.Survey.Entities.SurveyResponse result = await task;
                        return Json(new { success = true, data = result });
                    }
                }

                return Json(new { success = false, message = "Survey response not found" });
            }
            catch (Exception ex)
            {
                // The exception message itself is sent to the client in the message field.
                return Json(new { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Resolved on every access; SubmitFullSurvey reads it several times, and each read is a
        /// separate GetUser call.
        /// </summary>
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
    }
}
