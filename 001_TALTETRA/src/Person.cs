/*
 * Person record that combines identity and profile fields with optional race, title and gender
 * objects, a contact email and phone, and login details. Only FirstName carries a Required
 * validation attribute.
 */
namespace TALTETRA
{
    using System.ComponentModel.DataAnnotations;

    public class Person
    {
        public long PersonId { get; set; }
        public int? TitleId { get; set; }
        public int? GenderId { get; set; }
        public int? RaceId { get; set; }

        [Required(ErrorMessage = "First Name is required")]
        public string? FirstName { get; set; }

        public string? MiddleName { get; set; }

        public string? LastName { get; set; }

        public string? FullName { get; set; }

        public string? PracEmail { get; set; }

        public string? CreatedBy { get; set; }

        public string? UpdatedBy { get; set; }

        public string? AvatarImage { get; set; }

        public DateTime DateCreatedUtc { get; set; }

        public DateTime? DateLastUpdatedUtc { get; set; }

        public DateTime? DateOfBirth { get; set; }

        public Race? Race { get; set; }

        public Title? Title { get; set; }

        public Gender? Gender { get; set; }

        /// <summary>
        /// Email and Login have no initializer, so a new Person holds null in both. PersonBL.Save
        /// and PersonDAL.Insert dereference them, so both must be set first.
        /// </summary>
        public ContactEmail Email { get; set; }

        public ContactPhone? Phone { get; set; }

        public PersonLogin Login { get; set; }
    }
}
