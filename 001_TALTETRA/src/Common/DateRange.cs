/*
 * Limits a DateTime to lie between a given minimum date and the date on which this attribute is
 * created.
 */
using System.ComponentModel.DataAnnotations;

namespace TALTETRA.Common
{
    internal class DateRange : RangeAttribute
    {
        public DateRange(string minimumValue)
           : base(typeof(DateTime), minimumValue, DateTime.Now.ToShortDateString())
        {

        }
    }

}
