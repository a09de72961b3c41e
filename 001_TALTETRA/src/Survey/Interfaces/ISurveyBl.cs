/*
 * Declares survey response operations: list, insert, update, look up by id or by certificate id as
 * a nullable response, and check a certificate's survey availability.
 */
using TALTETRA.Survey.Entities;

namespace TALTETRA.Survey.Interfaces;

public interface ISurveyBl
{
    Task<IEnumerable<SurveyResponse>> GetAllAsync();
    Task<int> InsertAsync(SurveyResponse response);
    Task<SurveyResponse?> GetByIdAsync(int id);
    Task<SurveyResponse?> GetByCertificateIdAsync(int certificateId);
    Task<int> UpdateAsync(SurveyResponse response);
    Task<bool> CheckAvailabilityAsync(Certificate certificate);
}
