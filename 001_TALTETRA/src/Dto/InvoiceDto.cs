/*
 * Describes an invoice for one organisation over a list of institutions, with line items that two
 * read-only properties flatten into comma-joined text.
 */
using System.Collections.Generic;
using System.Linq;

namespace TALTETRA.Dto
{
    public class InvoiceDto
    {
        public int OrganisationId { get; set; }
        public string DataXml { get; set; }
        public string CreatedBy { get; set; }
        public List<int> InstitutionList { get; set; }
        /// <summary>
        /// Joins item FeeIds in list order, for example fee ids 3 and 7 give "3,7".
        /// </summary>
        public string FeeIds { get { return string.Join(",", InvoiceItems.Select(i => i.FeeId.ToString())); } }
        public string ItemDescriptions { get { return string.Join(",", InvoiceItems.Select(i => i.ItemDescription)); } }
        /// <summary>
        /// Starts with one blank item, so FeeIds reads "0" and ItemDescriptions reads "" until
        /// items are set.
        /// </summary>
        public List<InvoiceItemDto> InvoiceItems { get; set; } = new List<InvoiceItemDto> { new InvoiceItemDto() };
    }
}
