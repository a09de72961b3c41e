/*
 * Lists a person's addresses by mapping each row with the shared IAddressBL.GetRow, and saves a
 * person-address link, reporting true when the insert returns an id above zero.
 */
using System.Data;

namespace TALTETRA;

public class PersonAddressBL : IPersonAddressBL {
	private readonly IPersonAddressDAL dal;
	private readonly IAddressBL address;
	public PersonAddressBL(IPersonAddressDAL _dal, IAddressBL _address) {
		dal = _dal;
		address = _address;
	}

	public async Task<List<Address>> GetAddress(long personId) {
		List<Address> dataList = new List<Address>();

		using (IDataReader reader = await dal.GetAll(personId)) {
			while (reader.Read()) {
				dataList.Add(address.GetRow(reader));
			}
			return dataList;
		}
	}

	public async Task<bool> Save(PersonAddress obj) {
		return await dal.Insert(obj) > 0;
	}
}
