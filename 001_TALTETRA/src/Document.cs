/*
 * Holds one stored document: its ids, file type, extension, name, description, the content as Data
 * bytes, an uploaded IFormFile, audit fields and links to its type, category, institution and
 * application.
 */
using Microsoft.AspNetCore.Http;

namespace TALTETRA;

public class Document
{
    public int DocumentId { get; set; }
    public int DocumentTypeId { get; set; }
    public int CategoryId { get; set; }
    public string DocumentFileType { get; set; }
    public string DocumentFileExtension { get; set; }
    public string DocumentName { get; set; }
    public string DocumentDescription { get; set; }
    public byte[] Data { get; set; }
    /// <summary>
    /// UploadDAL sends Data, not this file, to the database, so uploaded content must be copied
    /// into Data before saving.
    /// </summary>
    public IFormFile FormFile { get; set; }
    public string CreatedBy { get; set; }
    public string UpdatedBy { get; set; }
    public bool Active { get; set; }
    public DateTime DateCreatedUtc { get; set; }
    public DateTime? DateLastUpdatedUtc { get; set; }
    public int InstitutionId { get; set; }
    public int ApplicationId { get; set; }
    public DocumentType DocumentType { get; set; }
    public DocumentCategory DocumentCategory { get; set; }
    public Institution Institution { get; set; }
    public Application Application { get; set; }
}
