/*
 * Form model for uploading one document against an institution, with type, category, descriptive
 * fields and review details.
 */
using Microsoft.AspNetCore.Http;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace TALTETRA.Models
{
    public class UploadModel
    {
        public int DocumentId { get; set; }
        public int InstitutionId { get; set; }
        public int ApplicationId { get; set; }
        public int DocumentTypeId { get; set; }
        public int CategoryId { get; set; }

        public string DocumentFileType { get; set; }
        public string DocumentFileExtension { get; set; }
        public string DocumentName { get; set; }
        public string DocumentDescription { get; set; }
        /// <summary>
        /// A new model starts with status Pending and active unless binding supplies other values.
        /// </summary>
        public string Status { get; set; } = "Pending";
        public bool IsActive { get; set; } = true;
        /// <summary>
        /// Required fails when no file is posted, so model validation rejects the upload.
        /// </summary>
        [Required]
        public IFormFile FormFile { get; set; }
        public Institution Institution { get; set; }
        public string StatusNotes { get; set; }
        public string ReviewedBy { get; set; }
        public DateTime? ReviewedDate { get; set; }
    }
}
