/*
 * One selectable option with its display text, value and selected flag.
 */
namespace TALTETRA.Common
{
    public class OptionSet
    {
        public bool Selected { get; set; }
        public String Text { get; set; }
        public String Value { get; set; }
    }
}
