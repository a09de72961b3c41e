/*
 * Links one address, by its Guid, to one institution, by its int id.
 */
using System;

namespace TALTETRA
{
    public class InstitutionAddress
    {
        public Guid AddressId { get; set; }
        public int InstitutionId { get; set; }
    }
}
