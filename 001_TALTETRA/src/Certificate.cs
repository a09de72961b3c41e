/*
 * Holds one certificate with its issue, serial and survey data, plus nested Institution,
 * Practitioner and Address objects. CertificateBL fills it, and each of its mappers sets only part
 * of the properties. CertCertificateYear is filled with the full CertDateIssued date, and
 * SurveyStatus falls back to "Pending" in the practitioner mapping.
 */
using Data.Access;
using Microsoft.AspNetCore.Mvc;
using TALTETRA.Config;

namespace TALTETRA;

public class Certificate
{
    public int CertificateId { get; set; }
    public int InstitutionId { get; set; }
    public Guid AddressId { get; set; }
    public string CreatedBy { get; set; }
    public string UpdatedBy { get; set; }
    public string PrintedBy { get; set; }

	public DateTime? CertificateDate { get; set; }
    public DateTime? RegistrationDate { get; set; }
    public DateTime DateIssuedUtc { get; set; }
    public DateTime? DatePaidUtc { get; set; }
    public DateTime DateCreatedUtc { get; set; }
    public DateTime? DateLastUpdatedUtc { get; set; }
    public string Conditions { get; set; }
    public string SerialNo { get; set; }
    public string CertSerialNumber { get; set; }
    public DateTime? CertDateIssued { get; set; }
    public DateTime? CertCertificateYear { get; set; }

    public Institution Institution { get; set; }
    public Practitioner Practitioner { get; set; }
    public Address Address { get; set; }
    public string SurveyStatus { get; set; }
    public bool HasCompletedSurvey { get; set; }
}
