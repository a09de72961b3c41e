/*
 * Holds one survey answer set as it is passed to and from the data layer. Data-annotation
 * attributes mark required answers and limit the ratings to 1 through 5. Type, quarter, year and
 * timestamps get default values at construction.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TALTETRA.Survey.Entities
{
    public class SurveyResponse
    {
        public int SurveyResponseId { get; set; }
        public int CertificateId { get; set; }

        /// <summary>
        /// Required on a non-nullable bool can never fail, because the value is never null, so
        /// false passes validation.
        /// </summary>
        [Required]
        public bool IsRegisteredWithTALTETRA { get; set; }

        [Required]
        public bool VisitedOfficesThisQuarter { get; set; }

        public string? OfficeVisitExperience { get; set; }

        [Required]
        public bool CommunicatedWithTALTETRA { get; set; }

        public string? CommunicationChannels { get; set; }

        /// <summary>
        /// This rating is Required but, unlike the other ratings, has no Range, so any int, 0
        /// included, passes validation.
        /// </summary>
        [Required]
        public int CommunicationExperienceRating { get; set; }

        /// <summary>
        /// Range(1, 5) rejects 0, which is the default of an unset int, so a rating never assigned
        /// fails validation.
        /// </summary>
        [Required]
        [Range(1, 5)]
        public int ServiceSpeedRating { get; set; }

        [Required]
        [Range(1, 5)]
        public int ServiceQualityRating { get; set; }

        [Required]
        [Range(1, 5)]
        public int CourtesyRating { get; set; }

        [Required]
        [Range(1, 5)]
        public int AccessibilityRating { get; set; }

        [Required]
        public bool ReceivesSufficientInformation { get; set; }

        public string? InformationExplanation { get; set; }

        [Required]
        [Range(1, 5)]
        public int LicenseApplicationEase { get; set; }

        [Required]
        public bool RequirementsClear { get; set; }

        [Required]
        public bool FacedDelays { get; set; }

        public string? DelayExplanation { get; set; }

        [Required]
        public bool HadInspectionThisQuarter { get; set; }

        /// <summary>
        /// These two are nullable, so unlike the required flags they can hold no answer at all.
        /// </summary>
        public bool? InspectionProfessional { get; set; }

        public bool? InspectionValuable { get; set; }

        public string? AreasForImprovement { get; set; }

        public string? Suggestions { get; set; }

        [Required]
        public bool WillingForFutureSurveys { get; set; }

        public string? SurveyType { get; set; } = "Internal";

        /// <summary>
        /// The quarter defaults to the fixed "Q3" whatever the current date, while SurveyYear takes
        /// the UTC year at construction, so an object built in 2025 gets 2025.
        /// </summary>
        public string? SurveyQuarter { get; set; } = "Q3";

        public int SurveyYear { get; set; } = DateTime.UtcNow.Year;

        /// <summary>
        /// Each default reads the clock separately, so ResponseDate and CreatedDate can differ by a
        /// few ticks.
        /// </summary>
        public DateTime ResponseDate { get; set; } = DateTime.UtcNow;

        public DateTime CreatedDate { get; set; } = DateTime.UtcNow;

        public string? CreatedBy { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }
    }
}
