/*
 * Reads and writes survey responses through ISurveyDal and turns each reader row into a
 * SurveyResponse. Reads map rows with MapReaderToSurveyResponse, which fills every property
 * through GetValue, so a missing, null or unconvertible column yields the type's default instead
 * of an exception. Inserts, updates and the availability check go straight to the data layer, and
 * only the returned scalar is converted here.
 */
using System.Data;
using TALTETRA.Survey.Entities;
using TALTETRA.Survey.Interfaces;

namespace TALTETRA.Survey.Logic;

/// <summary>
/// SurveyResponse BL
/// </summary>
public class SurveyBL(ISurveyDal dal) : ISurveyBl
{
    private readonly ISurveyDal _dal = dal;

    public async Task<IEnumerable<SurveyResponse>> GetAllAsync()
    {
        var surveyResponses = new List<SurveyResponse>();

        // The using declaration disposes the reader when the method returns. A null reader gives
        // an empty list rather than an error.
        using var rdr = await _dal.GetAll();
        if (rdr is null)
        {
            return surveyResponses;
        }

        while (rdr.Read())
        {
            var response = MapReaderToSurveyResponse(rdr);
            // A row whose mapping fails comes back null and is skipped, so the list can be shorter
            // than the number of rows read.
            if (response is not null)
            {
                surveyResponses.Add(response);
            }
        }

        return surveyResponses;
    }

    public async Task<int> InsertAsync(SurveyResponse response)
    {
        var result = await _dal.Insert(response);
        // A scalar of 42 or "42" gives 42. A null or DBNull result gives 0.
        return result is null || result == DBNull.Value ? 0 : Convert.ToInt32(result);
    }

    public async Task<SurveyResponse?> GetByIdAsync(int id)
    {
        using var rdr = await _dal.GetSurveyResponseById(id);
        // Only the first row is mapped. A null or empty reader gives null.
        if (rdr is null || !rdr.Read())
        {
            return null;
        }

        return MapReaderToSurveyResponse(rdr);
    }

    /// <summary>
    /// The latest response given for a certificate, or null when it has none.
    /// </summary>
    public async Task<SurveyResponse?> GetByCertificateIdAsync(int certificateId)
    {
        using var rdr = await _dal.GetSurveyResponseByCertificateId(certificateId);
        // Only the first row is read; any further rows are ignored.
        return rdr.Read() ? MapReaderToSurveyResponse(rdr) : null;
    }

    /// <summary>
    /// The data layer's integer is returned unchanged.
    /// </summary>
    public async Task<int> UpdateAsync(SurveyResponse response) => await _dal.Set(response);

    /// <summary>
    /// The scalar is converted with Convert.ToBoolean, so 1 gives true, 0 gives false and null
    /// gives false.
    /// </summary>
    public async Task<bool> CheckAvailabilityAsync(Certificate certificate) => Convert.ToBoolean(await _dal.CheckSurveyAvailability(certificate));



    /// <summary>
    /// Mapping for SurveyResponse
    /// </summary>
    private SurveyResponse? MapReaderToSurveyResponse(IDataRecord r)
    {
        try
        {
            // Because GetValue falls back to defaults, a missing int column reads as 0 and a
            // missing bool column as false, which looks the same as a real 0 or "no" answer. Only
            // the bool? and DateTime? targets keep a missing value as null.
            return new SurveyResponse
            {
                SurveyResponseId = GetValue<int>(r, "SurveyResponseId"),
                CertificateId = GetValue<int>(r, "CertificateId"),
                ResponseDate = GetValue<DateTime>(r, "ResponseDate"),
                SurveyType = GetValue<string>(r, "SurveyType") ?? "Internal",
                SurveyQuarter = GetValue<string>(r, "SurveyQuarter"),
                SurveyYear = GetValue<int>(r, "SurveyYear"),
                IsRegisteredWithTALTETRA = GetValue<bool>(r, "IsRegisteredWithTALTETRA"),
                VisitedOfficesThisQuarter = GetValue<bool>(r, "VisitedOfficesThisQuarter"),
                OfficeVisitExperience = GetValue<string>(r, "OfficeVisitExperience"),
                CommunicatedWithTALTETRA = GetValue<bool>(r, "CommunicatedWithTALTETRA"),
                CommunicationChannels = GetValue<string>(r, "CommunicationChannels"),
                CommunicationExperienceRating = GetValue<int>(r, "CommunicationExperienceRating"),
                ServiceSpeedRating = GetValue<int>(r, "ServiceSpeedRating"),
                ServiceQualityRating = GetValue<int>(r, "ServiceQualityRating"),
                CourtesyRating = GetValue<int>(r, "CourtesyRating"),
                AccessibilityRating = GetValue<int>(r, "AccessibilityRating"),
                ReceivesSufficientInformation = GetValue<bool>(r, "ReceivesSufficientInformation"),
                InformationExplanation = GetValue<string>(r, "InformationExplanation"),
                LicenseApplicationEase = GetValue<int>(r, "LicenseApplicationEase"),
                RequirementsClear = GetValue<bool>(r, "RequirementsClear"),
                FacedDelays = GetValue<bool>(r, "FacedDelays"),
                DelayExplanation = GetValue<string>(r, "DelayExplanation"),
                HadInspectionThisQuarter = GetValue<bool>(r, "HadInspectionThisQuarter"),
                InspectionProfessional = GetValue<bool?>(r, "InspectionProfessional"),
                InspectionValuable = GetValue<bool?>(r, "InspectionValuable"),
                AreasForImprovement = GetValue<string>(r, "AreasForImprovement"),
                Suggestions = GetValue<string>(r, "Suggestions"),
                WillingForFutureSurveys = GetValue<bool>(r, "WillingForFutureSurveys"),
                CreatedBy = GetValue<string>(r, "CreatedBy"),
                CreatedDate = GetValue<DateTime>(r, "CreatedDate"),
                UpdatedBy = GetValue<string>(r, "UpdatedBy"),
                UpdatedDate = GetValue<DateTime?>(r, "UpdatedDate")
            };
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Safe Getter for IDataRecord
    /// Typed GetValue<T> with index-based access
    /// </summary>
    private T? GetValue<T>(IDataRecord r, string columnName)
    {
        try
        {
            var ordinal = r.GetOrdinal(columnName);
            // Convert.ChangeType cannot target Nullable<T>, so bool? is unwrapped to bool first.
            // The boxed bool it returns then unboxes into bool?.
            var targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // A tinyint value of 1 read for a bool becomes true. DBNull gives default, which is
            // null for bool? and false for bool.
            return ordinal >= 0 && !r.IsDBNull(ordinal)
                ? (T)Convert.ChangeType(r.GetValue(ordinal), targetType)
                : default;
        }
        catch
        {
            // Any failure gives the type's default: GetOrdinal throwing for an absent column, or a
            // conversion that cannot be made.
            return default;
        }
    }

    // Safe ordinal helper - returns -1 if the column doesn't exist
    private int GetOrdinalSafe(IDataRecord r, string name)
    {
        try
        {
            // Returns -1 for an absent column. Only IndexOutOfRangeException is caught; other
            // exceptions propagate.
            return r.GetOrdinal(name);
        }
        catch (IndexOutOfRangeException)
        {
            return -1;
        }
    }
}
