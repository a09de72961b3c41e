/*
 * Carries a person id, avatar image text and an uploaded photo file for mapping onto Person.
 */
using Microsoft.AspNetCore.Http;

namespace TALTETRA.Common.Models
{
    public class ProfilePhotoModel
    {
        public long PersonId { get; set; }
        public string AvatarImage { get; set; }
        public IFormFile PostedFile { get; set; }
    }
}
