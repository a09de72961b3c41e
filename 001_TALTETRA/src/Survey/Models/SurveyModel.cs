/*
 * Holds a practitioner's rating and comments for a CertId, with the time it was completed.
 */
namespace TALTETRA.Survey.Models;

public class SurveyModel
{
    public int Id { get; set; }
    public Guid PractitionerId  { get; set; }
    public int CertId { get; set; }
    public int Rating { get; set; }
    public string Comments { get; set; } = string.Empty;
    public DateTime CompletedAt { get; set; }
}
