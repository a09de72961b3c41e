/*
 * Names five contact channels, from email to letter, for surveys.
 */
namespace TALTETRA.Survey.Models;

public enum CommunicationChannel
{
    Email,
    Phone,
    WhatsApp,
    SocialMedia,
    Letter
}
