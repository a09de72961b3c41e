/*
 * Turns dashboard query results into Statistics and GroupStatistics objects, either over all
 * records or narrowed to one practitioner id. Each public method awaits a reader from
 * IDashboardDAL and passes it straight to one of two mappers, which dispose it when done. The
 * mappers read columns by name, so the queries behind the DAL must return exactly those column
 * names and types.
 */
namespace TALTETRA
{
    public class DashboardBL : IDashboardBL
    {
        private readonly IDashboardDAL dal;
        public DashboardBL(IDashboardDAL _dal)
        {
            dal = _dal;
        }
        public async Task<Statistics> GetAllTimeStatistics() => GetStatistics(await dal.Get());
        public async Task<List<GroupStatistics>> GetRegistrationStatusStatistics() => GetList(await dal.GetRegistrationStatus());
        public async Task<List<GroupStatistics>> GetMonthlyRegistrationStatistics() => GetList(await dal.GetMonthlyRegistration());
        public async Task<List<GroupStatistics>> GetYearlyRegistrationStatistics() => GetList(await dal.GetYearlyRegistration());
        public async Task<List<GroupStatistics>> GetSubUnitsTypeStatistics() => GetList(await dal.GetSubUnitsTypes());
        public async Task<List<GroupStatistics>> GetInstitutionTypeStatistics() => GetList(await dal.GetInstitutionTypes());

        public async Task<Statistics> GetAllTimeStatistics(long practitionerId) => GetStatistics(await dal.Get(practitionerId));
        public async Task<List<GroupStatistics>> GetRegistrationStatusStatistics(long practitionerId) => GetList(await dal.GetRegistrationStatus(practitionerId));
        public async Task<List<GroupStatistics>> GetYearlyRegistrationStatistics(long practitionerId) => GetList(await dal.GetYearlyRegistration(practitionerId));
        public async Task<List<GroupStatistics>> GetSubUnitsTypeStatistics(long practitionerId) => GetList(await dal.GetSubUnitsTypes(practitionerId));
        public async Task<List<GroupStatistics>> GetInstitutionTypeStatistics(long practitionerId) => GetList(await dal.GetInstitutionTypes(practitionerId));

        /// <summary>
        /// Maps the first row only; an empty result gives a Statistics with default values instead
        /// of null.
        /// </summary>
        private static Statistics GetStatistics(IDataReader rw)
        {
            using (rw)
            {
                // Each count column is unboxed as int, so a NULL or non-int value throws
                // InvalidCastException; only TotalOutstandingInvoiceValue may be NULL, and it maps
                // to null.
                return !rw.Read() ? new Statistics() : new Statistics()
                {
                    TotalInstitutions = (int)rw["TotalInstitutions"],
                    TotalSubUnits = (int)rw["TotalSubUnits"],
                    TotalOutstandingInvoices = (int)rw["TotalOutstandingInvoices"],
                    TotalOutstandingInvoiceValue = rw["TotalOutstandingInvoiceValue"] != DBNull.Value ? (decimal)rw["TotalOutstandingInvoiceValue"] : null,
                    TotalPractitioners = (int)rw["TotalPractitioners"],
                    TotalOutstandingRenewals = (int)rw["TotalOutstandingRenewals"],
                };
            }
        }
        /// <summary>
        /// Adds one item per row in reader order, and no rows gives an empty list. ItemName must be
        /// text and Total an int, or the cast throws.
        /// </summary>
        private static List<GroupStatistics> GetList(IDataReader rw)
        {
            List<GroupStatistics> dataList = new List<GroupStatistics>();
            using (rw)
            {
                while (rw.Read())
                {
                    dataList.Add(new GroupStatistics() { ItemName = (string)rw["ItemName"], Total = (int)rw["Total"] });
                }
                return dataList;
            }
        }
    }
}
