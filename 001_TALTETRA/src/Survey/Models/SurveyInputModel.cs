/*
 * Binds and validates one survey submission for a certificate. Data annotations supply the
 * question texts, required messages and 1–5 limits on every rating, and the explanation fields and
 * inspection answers carry no validation.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TALTETRA.Survey.Models;

public class SurveyInputModel
{
    public int CertificateId { get; set; }
    /// <summary>
    /// Optional related certificate; binding needs only CertificateId.
    /// </summary>
    public Certificate? Certificate { get; set; }

    [Required(ErrorMessage = "Please indicate if you are registered with TALTETRA")]
    [Display(Name = "Are you registered with Clinical Practice Board?")]
    public bool IsRegisteredWithTALTETRA { get; set; }

    [Required(ErrorMessage = "Please indicate if you visited our offices this quarter")]
    [Display(Name = "Have you visited our offices this quarter?")]
    public bool VisitedOfficesThisQuarter { get; set; }

    [Display(Name = "If YES, how was your experience?")]
    public string? OfficeVisitExperience { get; set; }

    [Display(Name = "In this quarter, have you communicated with Clinical Practice Board?")]
    public bool CommunicatedWithTALTETRA { get; set; }

    [Display(Name = "If yes, which communication channel did you use?")]
    public List<CommunicationChannel> CommunicationChannels { get; set; } = [];

    /// <summary>
    /// Excluded from JSON. It returns a copy of CommunicationChannels, or an empty list when that
    /// list is null.
    /// </summary>
    [JsonIgnore]
    public List<CommunicationChannel> CommunicationChannelsAsEnum => CommunicationChannels?.ToList() ?? [];

    [Required(ErrorMessage = "Please rate your communication experience")]
    [Range(1, 5, ErrorMessage = "Please select a rating between 1 and 5")]
    [Display(Name = "How was your experience on the channel?")]
    public int CommunicationExperienceRating { get; set; }

    [Required(ErrorMessage = "Please rate our speed of service")]
    [Range(1, 5, ErrorMessage = "Please select a rating between 1 and 5")]
    [Display(Name = "Rate our speed of service")]
    public int ServiceSpeedRating { get; set; }

    [Required(ErrorMessage = "Please rate our quality of service")]
    [Range(1, 5, ErrorMessage = "Please select a rating between 1 and 5")]
    [Display(Name = "Rate our quality of service")]
    public int ServiceQualityRating { get; set; }

    [Required(ErrorMessage = "Please rate our courtesy levels")]
    [Range(1, 5, ErrorMessage = "Please select a rating between 1 and 5")]
    [Display(Name = "Rate our courtesy levels")]
    public int CourtesyRating { get; set; }

    [Required(ErrorMessage = "Please rate our accessibility")]
    [Range(1, 5, ErrorMessage = "Please select a rating between 1 and 5")]
    [Display(Name = "Rate our accessibility")]
    public int AccessibilityRating { get; set; }

    [Required(ErrorMessage = "Please indicate if you receive sufficient information")]
    [Display(Name = "Are you getting sufficient information on services we offer?")]
    public bool ReceivesSufficientInformation { get; set; }

    [Display(Name = "If NO, please kindly explain")]
    public string? InformationExplanation { get; set; }

    [Required(ErrorMessage = "Please rate the ease of license application")]
    [Range(1, 5, ErrorMessage = "Please select a rating between 1 and 5")]
    [Display(Name = "How easy was it to apply for and obtain your license or registration?")]
    public int LicenseApplicationEase { get; set; }

    [Required(ErrorMessage = "Please indicate if requirements were clear")]
    [Display(Name = "Were the requirements for licensure or registration clear and understandable?")]
    public bool RequirementsClear { get; set; }

    [Required(ErrorMessage = "Please indicate if you faced any delays")]
    [Display(Name = "Did you face any delays or obstacles in the licensing or registration process?")]
    public bool FacedDelays { get; set; }

    [Display(Name = "If YES, explain")]
    public string? DelayExplanation { get; set; }

    [Required(ErrorMessage = "Please indicate if you had an inspection")]
    [Display(Name = "Did you have any inspection carried out in this quarter?")]
    public bool HadInspectionThisQuarter { get; set; }

    [Display(Name = "If Yes, were the inspections professional?")]
    public bool? InspectionProfessional { get; set; }

    [Display(Name = "Was the inspection of value to you?")]
    public bool? InspectionValuable { get; set; }

    [Display(Name = "Are there any specific areas of the Authority's services that you would like to see improved?")]
    public string? AreasForImprovement { get; set; }

    [Display(Name = "What suggestions do you have for enhancing the Authority's overall performance?")]
    public string? Suggestions { get; set; }

    [Required(ErrorMessage = "Please indicate if you're willing to participate in future surveys")]
    [Display(Name = "Would you be willing to participate in future surveys or focus groups to provide feedback?")]
    public bool WillingForFutureSurveys { get; set; }
}
