/*
 * Pairs a label with an integer total.
 */
namespace TALTETRA
{
    public class GroupStatistics
    {
        public string? ItemName { get; set; }
        public int Total { get; set; }
    }
}
