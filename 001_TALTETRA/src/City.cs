/*
 * Plain data record for a city row, filled by CityBL.GetRow and passed to CityDAL for insert,
 * update and status changes.
 */
namespace TALTETRA
{
    public class City
    {
        public int CityId { get; set; }
        public bool Active { get; set; }
        public int CountryId { get; set; }
        /// <summary>
        /// Nullable because a city may have no province; CityBL maps a DBNull ProvinceId column to
        /// null here.
        /// </summary>
        public int? ProvinceId { get; set; }
        public string? CityName { get; set; }
        public string? CityCode { get; set; }
        public string? CreatedBy { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }

        public Province? Province { get; set; }
        public Country? Country { get; set; }
    }
}
