/*
 * Holds one row of the certificate reprint queue as mapped by CertificateReprintBL.GetRow.
 * CertificateId is a long here, while Certificate uses int.
 */
namespace TALTETRA;

public class CertificateReprint
{
    public int ReprintId { get; set; }
    public long CertificateId { get; set; }
    public int InstitutionId { get; set; }
    public string InstitutionName { get; set; }
    public string SerialNumber { get; set; }
    public int CertificateNumber { get; set; }
    public int CertificateYear { get; set; }
    public string AuthorisedBy { get; set; }
    public string PrintedBy { get; set; }
    public DateTime? DateAuthorisedUtc { get; set; }
    public DateTime? DatePrintedUtc { get; set; }
}
