/*
 * Exchange rate record: id, trading date, cross rate, creator and updater names, and active flag.
 */
namespace TALTETRA
{
    public class ExchangeRate
    {
        public int RateId { get; set; }
        public DateTime TradingDate { get; set; }
        public decimal CrossRate { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
    }
}
