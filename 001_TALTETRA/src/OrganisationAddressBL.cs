/*
 * Business layer for organisation addresses. Inserts and updates go to the data layer, and the
 * affected count comes back as a bool. Address lists are built by passing each reader row to the
 * address business layer's row mapper.
 */
namespace TALTETRA
{
    public class OrganisationAddressBL : IOrganisationAddressBL
    {
        private readonly IAddressBL address;
        private readonly IOrganisationAddressDAL dal;

        public OrganisationAddressBL(IOrganisationAddressDAL _dal,
                                     IAddressBL _address)
        {
            this.dal = _dal;
            this.address = _address;
        }

        public async Task<List<Address>> GetAll(int organisationId)
        {
            var dataList = new List<Address>();

            // Each row is mapped by IAddressBL.GetRow, so the procedure must return the columns
            // that mapper reads. The list is complete before the using block disposes the reader.
            using (var rw = await dal.GetAll(organisationId))
            {
                while (rw.Read())
                {
                    dataList.Add(address.GetRow(rw));
                }
                return dataList;
            }
        }

        public async Task<bool> Save(OrganisationAddress obj)
        {
            var count = await dal.Insert(obj);
            return count > 0;
        }

        public async Task<bool> Update(OrganisationAddress obj)
        {
            var count = await dal.Set(obj);
            return count > 0;
        }
    }
}
