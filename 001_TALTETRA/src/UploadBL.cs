using System.Data;
using TALTETRA.Upload.Dto;

namespace TALTETRA;

public class UploadBL(IUploadDAL _dal) : IUploadBL
{
    private readonly IUploadDAL dal = _dal;

    public async Task<Document> GetById(int documentId)
    {
        using (var rdr = await dal.Get(documentId))
        {
            // When no row matches, this returns an empty Document with DocumentId 0, never null,
            // so callers must check the id.
            return rdr.Read() ? GetRow(rdr) : new Document();
        }
    }

    /// <summary>
    /// This is the data layer's scalar as an int, which is 0 when the procedure returns DBNull.
    /// </summary>
    public async Task<int> Save(Document obj) => await dal.Insert(obj);

    public async Task<int> Update(Document obj) => await dal.Set(obj);

    public async Task<bool> UpdateStatus(Document obj)
    {
        var recordsAffected = await dal.SetStatus(obj);
        // True when the status procedure returns a value above 0.
        return recordsAffected > 0;
    }

    public async Task<List<Document>> GetInstitutionDocuments(int institutionId)
    {
        var dataList = new List<Document>();

        using (var rdr = await dal.GetAll(institutionId))
        {
            while (rdr.Read())
            {
                dataList.Add(GetRow(rdr));
            }

            return dataList;
        }
    }

    public async Task<List<Document>> GetApplicationDocuments(int applicationId)
    {
        var dataList = new List<Document>();

        using (var rdr = await dal.GetApp(applicationId))
        {
            while (rdr.Read())
            {
                dataList.Add(GetRow(rdr));
            }

            return dataList;
        }
    }
        
    public async Task<List<DocumentComplianceStatusDto>> GetDocumentComplianceStatus(int institutionId, int workflowStage, int documentCategory = 0)
    {
        var dataList = new List<DocumentComplianceStatusDto>();

        // The stage and category are passed to the procedure as given; the category defaults to 0
        // when omitted.
        using (var rdr = await dal.GetDocumentComplianceStatus(institutionId, workflowStage, documentCategory))
        {
            while (rdr.Read())
            {
                dataList.Add(ToDocumentComplianceStatusDto(rdr));
            }

            return dataList;
        }
    }
    /// <summary>
    /// Every column except the type name, category name and description is cast directly, so a null
    /// in any of those other columns throws. DocumentType and DocumentCategory are new objects that
    /// hold only their names. Data loads the full file bytes, so the list methods bring back every
    /// file's content.
    /// </summary>
    private static Document GetRow(IDataRecord rw) => new()
    {
        DocumentId = (int)rw["DocumentId"],
        DocumentTypeId = (int)rw["DocumentTypeId"],
        DocumentType = new DocumentType 
        { 
            DocumentTypeName = rw["DocumentTypeName"] != DBNull.Value ? (string)rw["DocumentTypeName"] : string.Empty 
        },
        CategoryId = (int)rw["CategoryId"],
        DocumentCategory = new DocumentCategory 
        { 
            CategoryName = rw["CategoryName"] != DBNull.Value ? (string)rw["CategoryName"] : string.Empty 
        },
        DocumentFileType = (string)rw["DocumentFileType"],
        DocumentFileExtension = (string)rw["DocumentFileExtension"],
        DocumentName = (string)rw["DocumentName"],
        DocumentDescription = (rw["DocumentDescription"] != DBNull.Value) ? (string)rw["DocumentDescription"] : string.Empty,
        Data = (byte[])rw["Data"],
        Active = (bool)rw["Active"],
        InstitutionId = (int)rw["InstitutionId"],
        ApplicationId = (int)rw["ApplicationId"]
    };

    /// <summary>
    /// DBNull.ToString() gives an empty string, so a null text column becomes "". Each flag is true
    /// only when its value is not null and converts to exactly 1, so a bit true becomes 1 and gives
    /// true, while 2 gives false. WorkflowStageId must not be null, because Convert.ToInt32 throws
    /// on DBNull.
    /// </summary>
    public static DocumentComplianceStatusDto ToDocumentComplianceStatusDto(IDataReader rw) => new()
    {
        WorkflowStageId = Convert.ToInt32(rw["WorkflowStageId"]),
        StageName = rw["StageName"]?.ToString() ?? string.Empty,
        RequirementName = rw["RequirementName"]?.ToString() ?? string.Empty,
        IsMandatory = rw["IsMandatory"] != DBNull.Value && Convert.ToInt32(rw["IsMandatory"]) == 1,
        IsSubmitted = rw["IsSubmitted"] != DBNull.Value && Convert.ToInt32(rw["IsSubmitted"]) == 1,
        CompliancePriority = rw["CompliancePriority"]?.ToString() ?? string.Empty
    };

}
