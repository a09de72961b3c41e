/*
 * Data record for a province within a country. ProvinceBL.GetRow fills it along with a nested
 * Country built from the same row.
 */
using System;

namespace TALTETRA
{
    public class Province
    {
        public int ProvinceId { get; set; }
        public int CountryId { get; set; }
        public string? ProvinceName { get; set; }
        public string? ProvinceCode { get; set; }
        public bool Active { get; set; }

        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }

        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }

        public Country? Country { get; set; }
    }
}
