/*
 * Pairs a list of uploaded documents with the compliance rows shown beside them.
 */
using TALTETRA.Upload.Dto;

namespace TALTETRA.Upload.Models;

public class DocumentListModel
{
    public List<Document> Uploaded { get; set; }
    public List<DocumentComplianceStatusDto> Compliance { get; set; }
}
