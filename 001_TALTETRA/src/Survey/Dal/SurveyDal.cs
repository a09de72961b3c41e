/*
 * Wraps the survey stored procedures behind ISurveyDal, with no state beyond the injected helper
 * and config. Each method passes the configured connection string, a procedure name and positional
 * arguments to the helper. Readers and scalars come back unchanged, except in Set, which turns its
 * scalar into an int.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Data.Access;
using TALTETRA.Config;
using TALTETRA.Survey.Entities;
using TALTETRA.Survey.Interfaces;

namespace TALTETRA.Survey.Dal
{
	public class SurveyDal : ISurveyDal
	{
		private readonly IDbHelper dal;
		private readonly IAppConfig config;

		public SurveyDal(IDbHelper _dal, IAppConfig _config)
		{
			dal = _dal;
			config = _config;
		}

		public async Task<IDataReader> GetAll()
		{
			return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_SurveyResponses_GetAll");
		}

		/// <summary>
		/// The values are passed by position, so their order must match the procedure's parameter
		/// order. A null SurveyType is sent as "Internal", and the raw scalar is returned to the
		/// caller with no conversion.
		/// </summary>
		public async Task<object> Insert(SurveyResponse obj)
		{
			return await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_SurveyResponse_Create",
				obj.CertificateId,
				obj.SurveyType ?? "Internal",
				obj.SurveyQuarter,
				obj.SurveyYear,
				obj.IsRegisteredWithTALTETRA,
				obj.VisitedOfficesThisQuarter,
				obj.OfficeVisitExperience,
				obj.CommunicatedWithTALTETRA,
				obj.CommunicationChannels,
				obj.CommunicationExperienceRating,
				obj.ServiceSpeedRating,
				obj.ServiceQualityRating,
				obj.CourtesyRating,
				obj.AccessibilityRating,
				obj.ReceivesSufficientInformation,
				obj.InformationExplanation,
				obj.LicenseApplicationEase,
				obj.RequirementsClear,
				obj.FacedDelays,
				obj.DelayExplanation,
				obj.HadInspectionThisQuarter,
				obj.InspectionProfessional,
				obj.InspectionValuable,
				obj.AreasForImprovement,
				obj.Suggestions,
				obj.WillingForFutureSurveys,
				obj.CreatedBy);
		}

		public async Task<IDataReader> GetSurveyResponseById(int id)
		{
			return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_SurveyResponse_GetById", id);
		}

		public async Task<IDataReader> GetSurveyResponseByCertificateId(int certificateId)
		{
			return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_SurveyResponse_GetByCertificateId", certificateId);
		}

		/// <summary>
		/// Only the certificate's CertificateId reaches the procedure; the rest of the object is
		/// ignored.
		/// </summary>
		public async Task<IDataReader> CheckSurveyAvailability(Certificate obj)
		{
			return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_CheckSurveyAvailability", obj.CertificateId);
		}

		/// <summary>
		/// Unlike Insert, this sends SurveyResponseId first, passes SurveyType with no fallback,
		/// and sends UpdatedBy where Insert sends CreatedBy. Any change to the argument list must
		/// follow the update procedure's parameter order.
		/// </summary>
		public async Task<int> Set(SurveyResponse obj)
		{
			object id = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_SurveyResponse_Update",
				obj.SurveyResponseId,
				obj.SurveyType,
				obj.SurveyQuarter,
				obj.SurveyYear,
				obj.IsRegisteredWithTALTETRA,
				obj.VisitedOfficesThisQuarter,
				obj.OfficeVisitExperience,
				obj.CommunicatedWithTALTETRA,
				obj.CommunicationChannels,
				obj.CommunicationExperienceRating,
				obj.ServiceSpeedRating,
				obj.ServiceQualityRating,
				obj.CourtesyRating,
				obj.AccessibilityRating,
				obj.ReceivesSufficientInformation,
				obj.InformationExplanation,
				obj.LicenseApplicationEase,
				obj.RequirementsClear,
				obj.FacedDelays,
				obj.DelayExplanation,
				obj.HadInspectionThisQuarter,
				obj.InspectionProfessional,
				obj.InspectionValuable,
				obj.AreasForImprovement,
				obj.Suggestions,
				obj.WillingForFutureSurveys,
				obj.UpdatedBy);

			// A null or DBNull scalar, for example when the procedure selects nothing, maps to 0.
			// Any other value goes through Convert.ToInt32, so a decimal 42 becomes 42.
			return id == null || id == DBNull.Value ? 0 : Convert.ToInt32(id);
		}
	}
}
