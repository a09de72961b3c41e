/*
 * Overloaded GetAll yields raw approval rows for one institution or for all.
 */
namespace TALTETRA;

using System.Data;
using TALTETRA.Dto;

public interface IInstitutionApprovalDAL
{
    Task<IDataReader> GetAll(long institutionId);
    Task<IDataReader> GetAll();
}
