/*
 * Handles AJAX requests that change an institution's units, but records each change as a pending
 * change request rather than writing the unit itself. SetStatus, Delete and SaveUnit each load or
 * parse the unit and build a ChangeRequest on the institution with the unit's current data and,
 * for saves, the proposed data. They store it through IChangeRequestBL and write an audit entry
 * keyed by the new request's id. Afterwards they re-render the _institutionunit partial from the
 * institution's unit list. Errors come back as JSON with success false, and GetUnit returns a
 * single unit as JSON.
 */
using AutoMapper;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http.Headers;
using Microsoft.Extensions.Logging;
using TALTETRA.Config;

namespace ALVINEX.Controllers
{
    [Authorize]
    public class InstitutionUnitController : Controller
    {
        private readonly ILoginSessionBL _user;
        private readonly IInstitutionUnitBL _unit;
        private readonly IMapper _mapper;
        private readonly IAppConfig _config;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<InstitutionUnitController> _logger;
        private readonly IAuditLogBL _audit;
        /// <summary>
        /// Stores the pending requests that every add, update and delete of a unit is turned into
        /// here.
        /// </summary>
        private readonly IChangeRequestBL _changeRequest;

        public InstitutionUnitController(ILoginSessionBL user,IHttpContextAccessor httpContext, IInstitutionUnitBL unit,
            IAppConfig config, IMapper mapper, ILogger<InstitutionUnitController> logger, IAuditLogBL audit, IChangeRequestBL changeRequest)
        {
            _logger = logger;
            _user = user;
            _config = config;
            _unit = unit;
            _mapper = mapper;
            _httpContext = httpContext;
            _audit = audit;
            _changeRequest = changeRequest;
        }
        /// <summary>
        /// Takes a unit as JSON and files a request to delete it; the unit itself is not changed by
        /// this action.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> SetStatus(string input)
        {
            try
            {
                // Stays 0 when the JSON deserializes to null, for example the literal "null", and
                // the partial is then rendered from GetInstitutionUnits(0).
                var institutionId = 0;
                var model = JsonConvert.DeserializeObject<InstitutionUnit>(input);
                if (model != null)
                {
                    institutionId = model.InstitutionId;
                    var dbUnit = await _unit.GetById(model.UnitId);
                    // A null unit, or one with id 0, counts as not found. No request or audit
                    // entry is written, but the list is still returned.
                    if (dbUnit != null && dbUnit.UnitId != 0)
                    {
                        var changeRequest = new ChangeRequest
                        {
                            EntityType = "Institution",
                            EntityId = institutionId,
                            ChangeType = "DeleteUnit",
                            ChangeDescription = $"Delete unit: {dbUnit.UnitName}",
                            SubmittedBy = LoggedInUser.EmailAddress,
                            CreatedBy = LoggedInUser.EmailAddress,
                            Status = "Pending",
                            SubmissionDate = DateTime.Now
                        };
    
                        // The current unit is saved as the original data so the request records
                        // what would be removed. No proposed data is set for a delete.
                        changeRequest.SetOriginalData(dbUnit);
    
                        var id = await _changeRequest.Save(changeRequest);
    
                        // The audit entry is keyed by the change request's id, not the unit's, and
                        // its payload carries the unit and institution ids so the request can be
                        // traced back to both.
                        await _audit.CreateAuditLog("ChangeRequest", id.ToString(), 
                        new { EntityType = "InstitutionUnit", ParentId = institutionId, EntityId = dbUnit.UnitId }, "CREATE_DELETE_REQUEST", LoggedInUser.EmailAddress);
                    }
                }
                

                var output = await _unit.GetInstitutionUnits(institutionId);
                return PartialView("_institutionunit", output);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(InstitutionUnitController));
                // Errors answer with JSON instead of the partial, so the caller receives one of
                // two response shapes.
                return Json(new { success = false });
            }
        }
        private async Task<IActionResult> GetUnits(string institutionId)
        {
            var output = await _unit.GetInstitutionUnits(int.Parse(institutionId));
            return PartialView("_institutionunit", output);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(string institutionId,string id)
        {
            try
            {
                // If parsing fails, the catch logs the error and answers with a failure, so GetUnits
                // never reparses the same value.
                var recordId = int.Parse(id);
                var instId = int.Parse(institutionId);
                // A missing unit, whether null or with id 0, skips the request quietly, and the
                // unit list is still returned afterwards.
                var unit = await _unit.GetById(recordId);
                if (unit != null && unit.UnitId != 0)
                {
                    var changeRequest = new ChangeRequest
                    {
                        EntityType = "Institution",
                        EntityId = instId,
                        ChangeType = "DeleteUnit",
                        ChangeDescription = $"Delete unit: {unit.UnitName}",
                        SubmittedBy = LoggedInUser.EmailAddress,
                        CreatedBy = LoggedInUser.EmailAddress,
                        Status = "Pending",
                        SubmissionDate = DateTime.Now
                    };

                    changeRequest.SetOriginalData(unit);

                    var requestId = await _changeRequest.Save(changeRequest);

                    // Unlike SetStatus, this audit payload holds only the institution id and no
                    // unit id.
                    await _audit.CreateAuditLog("ChangeRequest", requestId.ToString(), 
                    new { EntityType = "InstitutionUnit", ParentId = instId }, "CREATE_DELETE_REQUEST", LoggedInUser.EmailAddress);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(InstitutionUnitController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return Json(new { success = false });
            }
            // The unit list is re-rendered only when the request went through; a failure answers
            // as SetStatus does.
            return await GetUnits(institutionId);
        }
        /// <summary>
        /// Writes the unit directly through IInstitutionUnitBL, stamping only CreatedBy, and
        /// returns the id that Save produces.
        /// </summary>
        private async Task<long> CreateUnit(InstitutionUnit institutionUnit)
        {
            institutionUnit.CreatedBy = LoggedInUser.EmailAddress;
            return await _unit.Save(institutionUnit);
        }
        /// <summary>
        /// Has no HTTP verb attribute. An unparseable unitId, for example "x", makes long.Parse
        /// throw and yields success false.
        /// </summary>
        public async Task<JsonResult> GetUnit(string unitId) {
            try
            {
                var output = await _unit.GetById(long.Parse(unitId));
                return Json(new { success = true, unit = output });
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(InstitutionUnitController));
                return Json(new { success = false });
            }
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> SaveUnit(int? unitId,string input)
        {
            try
            {
                var institutionId = 0;
                var unit = JsonConvert.DeserializeObject<InstitutionUnit>(input);
                if (unit != null)
                {
                    institutionId = unit.InstitutionId;
                    InstitutionUnit oldValue = null;
                    string changeType;
                    string description;

                    if (!unitId.HasValue)
                    {
                        changeType = "AddUnit";
                        description = $"Add new unit: {unit.UnitName}";
                    }
                    else
                    {
                        oldValue = await _unit.GetById(unitId.Value);
                        unit.UnitId = unitId.Value;

                        if (oldValue != null && oldValue.UnitId != 0)
                        {
                            changeType = "UpdateUnit";
                            description = $"Update unit: {unit.UnitName}";
                        }
                        else
                        {
                            // An update for an id with no stored unit returns a JSON failure at
                            // once, with no change request or audit entry.
                            return Json(new JsonFeedback { Message = "Unit not found", Success = false });
                        }
                    }

                    var changeRequest = new ChangeRequest
                    {
                        EntityType = "Institution",
                        EntityId = institutionId,
                        ChangeType = changeType,
                        ChangeDescription = description,
                        SubmittedBy = LoggedInUser.EmailAddress,
                        CreatedBy = LoggedInUser.EmailAddress,
                        Status = "Pending",
                        SubmissionDate = DateTime.Now
                    };

                    // For an add, oldValue is still null at this point and is passed on unchanged
                    // as the original data.
                    changeRequest.SetOriginalData(oldValue);
                    // The proposed data is the unit as posted, carrying the id from unitId when it
                    // is an update.
                    changeRequest.SetProposedData(unit);

                    var id = await _changeRequest.Save(changeRequest);

                    // Adds and updates are both logged with the action CREATE, and the entity
                    // named is the change request.
                    await _audit.CreateAuditLog("ChangeRequest", id.ToString(), 
                        new { EntityType = "InstitutionUnit", ParentId = institutionId}, "CREATE", LoggedInUser.EmailAddress);
                }
                // The list is read using the institution id from the JSON body, or 0 if the body
                // deserialized to null.
                var output = await _unit.GetInstitutionUnits(institutionId);
                return PartialView("_institutionunit", output);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(InstitutionUnitController));
                return Json(new JsonFeedback {Message = SystemMessages.Message.ErrorMessage,Success=false });
            }
        }
        /// <summary>
        /// Builds a flat audit payload from the unit. The null-conditional reads leave a field null
        /// instead of throwing when the sub-type, head, person or profession is missing.
        /// </summary>
        private async Task auditUnit(string primaryKey,string action,InstitutionUnit unit)
        {
            var unitAudit = new
            {
                UnitName = unit.UnitName,
                UnitSubTypeName = unit.UnitSubType?.UnitSubTypeName,
                FirstName = unit.InstitutionUnitHead?.Person?.FirstName,
                LastName = unit.InstitutionUnitHead?.Person?.LastName,
                Profession = unit.InstitutionUnitHead?.Profession?.ProfessionName,
            };
            await _audit.CreateAuditLog("InstitutionUnit", primaryKey, unitAudit, action, LoggedInUser.EmailAddress);
        }
        
        /// <summary>
        /// Each read calls GetUser again, so building one change request and its audit entry looks
        /// the session up three times.
        /// </summary>
        private TALTETRA.Security.LoginSession LoggedInUser
        {
            get
            {
                return _user.GetUser(_httpContext.HttpContext);
            }
        }
    }
}
