/*
 * Declares survey data access: queries return readers, Set returns an int, and Insert hands back
 * the raw scalar as an object for the caller to convert.
 */
using TALTETRA.Survey.Entities;

namespace TALTETRA.Survey.Interfaces;

public interface ISurveyDal
{
    Task<IDataReader> GetAll();
    Task<object> Insert(SurveyResponse obj);
    Task<IDataReader> GetSurveyResponseById(int id);
    Task<IDataReader> GetSurveyResponseByCertificateId(int certificateId);
    Task<IDataReader> CheckSurveyAvailability(Certificate obj);
    Task<int> Set(SurveyResponse obj);
}
