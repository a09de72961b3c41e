/*
 * Plain data shapes for one registration certificate: an institution with its serial and
 * registration numbers, issue and expiry dates, an address and a list of practitioners, plus
 * read-only properties that build display strings from the nullable parts.
 */
namespace ALVINEX.Models
{
    public class CertificateModel
        {
            public string? SerialNo { get; set; }
            public string? RegistrationNumber { get; set; }
            public string? InstitutionName { get; set; }
            public string? InstitutionName1 { get; set; }
            public DateTime IssueDate { get; set; }
            public DateTime ExpiryDate { get; set; }
            public AddressInfo? Address { get; set; }
            public string? Conditions { get; set; }
            /// <summary>
            /// Non-nullable with no initializer, so it must be assigned before rendering, which
            /// reads its Count directly.
            /// </summary>
            public List<PractitionerInfo> Practitioners { get; set; }
            public string? StatusName { get; set; }
            public string? BarcodeDetail { get; set; }
        }

    public class AddressInfo
    {
        public string? AddressLine1 { get; set; }
        public string? AddressLine2 { get; set; }
        public string? AddressLine3 { get; set; }
        public string? AddressLine4 { get; set; }
        public string? CityName { get; set; }

        /// <summary>
        /// Null lines become empty text, so with only AddressLine1 set as "12 Main" the result is
        /// "12 Main" followed by three spaces; CityName is not included.
        /// </summary>
        public string FullAddress => $"{AddressLine1} {AddressLine2} {AddressLine3} {AddressLine4}";
    }

    public class PractitionerInfo
    {
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? ProfessionName { get; set; }
        public bool PrimaryContact { get; set; }
        public string FullName => FirstName + " " + LastName;
        /// <summary>
        /// For example "Ann Lee (Nurse)"; a null profession gives "Ann Lee ()".
        /// </summary>
        public string NameWithProfession => FullName + " (" + ProfessionName + ")";
    }
}
