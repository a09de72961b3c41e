/*
 * Holds one address record: an id, a type, an optional city, up to four free-text lines, a postal
 * code and optional GPS coordinates, plus audit fields. AddressBL.GetRow fills the AddressType and
 * City objects from joined columns.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TALTETRA
{
    public class Address
    {
        public Guid AddressId { get; set; }
        public int AddressTypeId { get; set; }
        public int? CityId { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string AddressLine4 { get; set; }
        public string PostalCode { get; set; }
        /// <summary>
        /// Longitude comes before latitude here and in the values AddressDAL sends on insert and
        /// update.
        /// </summary>
        public decimal? GPSLongitude { get; set; }
        public decimal? GPSLatitude { get; set; }

        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public bool Active { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }

        public AddressType AddressType { get; set; }
        public City City { get; set; }
    }
}
