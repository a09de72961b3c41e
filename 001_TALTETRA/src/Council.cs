/*
 * Plain data record for a council, read by CouncilBL.GetRow and sent by CouncilDAL to the insert,
 * update and status routines.
 */
namespace TALTETRA
{
    public class Council
    {
        public int CouncilId { get; set; }
        public string? CouncilName { get; set; }
        public string? CouncilCode { get; set; }
        public bool Active { get; set; }

        public string? CreatedBy { get; set; }

        public string? UpdatedBy { get; set; }

        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
