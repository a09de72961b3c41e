/*
 * Wraps the document stored procedures, sending each call through IDbHelper with the TALTETRA
 * connection string, a procedure name and the arguments. Read methods hand back an IDataReader
 * that the caller must dispose. Write methods read one scalar and turn DBNull into 0.
 */
using System.Data;
using Data.Access;
using TALTETRA.Config;
using Microsoft.Data.SqlClient;

namespace TALTETRA;

/// <summary>
/// Runs the document stored procedures against the TALTETRA connection string, passing arguments by
/// position, so their order must match each procedure's parameters.
/// </summary>
public class UploadDAL(IDbHelper _dal, IAppConfig _config) : IUploadDAL
{
    private readonly IDbHelper dal = _dal;
    private readonly IAppConfig config = _config;

    /// <summary>
    /// The reader is returned to the caller, which owns it from here and must dispose it.
    /// </summary>
    public async Task<IDataReader> Get(int documentId) => await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Document_GetById", documentId);

    public async Task<int> Insert(Document obj)
    {
        var outputId = await dal.ExecuteScalar(
            config.TALTETRAConnectionString,
            "Proc_Document_Insert",
            obj.InstitutionId, obj.ApplicationId, obj.DocumentTypeId, obj.CategoryId, obj.DocumentFileType, obj.DocumentFileExtension, obj.DocumentName, obj.DocumentDescription, obj.Data, obj.CreatedBy);

        // A DBNull result becomes 0, so callers can read 0 as "no id returned".
        return outputId != DBNull.Value ? (int)outputId : 0;
    }

    /// <summary>
    /// Only DocumentId and the editable fields are sent, so InstitutionId, ApplicationId and
    /// CreatedBy cannot be changed here.
    /// </summary>
    public async Task<int> Set(Document obj)
    {
        var outputId = await dal.ExecuteScalar(
            config.TALTETRAConnectionString,
            "Proc_Document_Update",
            obj.DocumentId, obj.DocumentTypeId, obj.CategoryId, obj.DocumentFileType, obj.DocumentFileExtension, obj.DocumentName, obj.DocumentDescription, obj.Data, obj.UpdatedBy);

        return outputId != DBNull.Value ? (int)outputId : 0;
    }

    /// <summary>
    /// Sends just the id, the Active flag and UpdatedBy, leaving content and metadata untouched.
    /// </summary>
    public async Task<int> SetStatus(Document obj)
    {
        var outputId = await dal.ExecuteScalar(
            config.TALTETRAConnectionString,
            "Proc_Document_UpdateStatus",
            obj.DocumentId, obj.Active, obj.UpdatedBy);

        return outputId != DBNull.Value ? (int)outputId : 0;
    }

    public async Task<IDataReader> GetAll(int institutionId) => await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Document_GetByInstitutionId", institutionId);

    public async Task<IDataReader> GetApp(int applicationId) => await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Document_GetByApplicationId", applicationId);

    /// <summary>
    /// workflowStage and documentCategory default to 0 and are passed through unchanged; how the
    /// procedure treats 0 is decided there.
    /// </summary>
    public async Task<IDataReader> GetDocumentComplianceStatus(int institutionId, int workflowStage = 0, int documentCategory = 0) => await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_GetInstitutionDocumentComplianceStatus", institutionId, workflowStage, documentCategory);
}
