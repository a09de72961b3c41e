/*
 * Holds the site's web models: grid request parameters, the error view, change request lists and
 * details, deletion and duplicate review views, a menu tree node, the logging event id and a
 * status enum. Only DataTablesRequest has logic. When DataTables' own start and length values are
 * bound, they override any page number and size that were set directly.
 */
using TALTETRA;

namespace ALVINEX.Models
{
    /// <summary>
    /// What a server-side grid posts: the page asked for, the search text and the sort.
    /// </summary>
    public class DataTablesRequest
    {
        /// <summary>
        /// Request counter that the grid's JSON answer echoes back.
        /// </summary>
        public int Draw { get; set; }
        /// <summary>
        /// Fallbacks used when Length is missing or not positive: page 1 with 10 rows, or whatever
        /// was bound to PageNumber and PageSize.
        /// </summary>
        private int pageNumber = 1, pageSize = 10;
        /// <summary>DataTables' own paging (first row, rows a page); when sent, the page and its size follow from them.</summary>
        public int? Start { get; set; }
        public int? Length { get; set; }
        /// <summary>
        /// Example: Start 40 and Length 20 give 40/20+1, which is page 3. A missing Start counts as
        /// 0, giving page 1. Integer division drops any remainder, so Start 45 with Length 20 is
        /// still page 3. When Length is null or 0, Start is ignored and the stored page number is
        /// returned.
        /// </summary>
        public int PageNumber { get => Length > 0 ? (Start ?? 0) / Length.Value + 1 : pageNumber; set => pageNumber = value; }
        /// <summary>
        /// A positive Length always wins over a set page size.
        /// </summary>
        public int PageSize { get => Length > 0 ? Length.Value : pageSize; set => pageSize = value; }
        public string SearchTerm { get; set; }
        public string SortColumn { get; set; }
        public string SortOrder { get; set; }
    }

    public class ErrorViewModel
    {
        public string RequestId { get; set; }
        /// <summary>
        /// True only when a request id was set and is not empty.
        /// </summary>
        public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);
    }

    public class ChangeRequestViewModel
    {
        public long ChangeRequestId { get; set; }
        public string EntityType { get; set; }
        public long EntityId { get; set; }
        public string EntityName { get; set; }
        public string ChangeType { get; set; }
        public string ChangeDescription { get; set; }
        public DateTime SubmissionDate { get; set; }
        public string SubmittedBy { get; set; }
        public string Status { get; set; }
        public bool IsReadOnly { get; set; }
        public DateTime? ReviewDate { get; set; }
        public string ReviewedBy { get; set; }
        public string ReviewComments { get; set; }
    }

    public class ChangeRequestListViewModel
    {
        public List<ChangeRequestViewModel> ApprovedRequests { get; set; } = new();
        public List<ChangeRequestViewModel> RejectedRequests { get; set; } = new();
    }

    public class ChangeDifference
    {
        public string FieldName { get; set; }
        public string DisplayName { get; set; }
        public string OriginalValue { get; set; }
        public string ProposedValue { get; set; }
    }

    public class ChangeRequestDetailsViewModel
    {
        public ChangeRequest ChangeRequest { get; set; }
        /// <summary>
        /// Starts empty and is keyed by string, with each entry pairing an original value with a
        /// proposed one.
        /// </summary>
        public Dictionary<string, ChangeDifference> Differences { get; set; } = new();
        /// <summary>
        /// Typed as object, so the original and proposed sides can each hold any shape.
        /// </summary>
        public object OriginalData { get; set; }
        public object ProposedData { get; set; }
        public string EntityName { get; set; }
        public bool IsReadOnly { get; set; }
    }

    public class DeletionRequestViewModel
    {
        public ChangeRequest ChangeRequest { get; set; }
        public Practitioner Practitioner { get; set; }
        /// <summary>
        /// All lists start empty, so a view can loop over them without null checks.
        /// </summary>
        public List<ContactEmail> PractitionerEmails { get; set; } = new();
        public List<ContactPhone> PractitionerPhones { get; set; } = new();
        public List<Address> PractitionerAddresses { get; set; } = new();
        public List<PractitionerInstitution> PractitionerInstitutions { get; set; } = new();
        public Institution Institution { get; set; }
        public List<ContactEmail> InstitutionEmails { get; set; } = new();
        public List<ContactPhone> InstitutionPhones { get; set; } = new();
        public List<Address> InstitutionAddresses { get; set; } = new();
        public List<InstitutionUnit> InstitutionUnits { get; set; } = new();
        public List<Practitioner> InstitutionPractitioners { get; set; } = new();
    }

    public class DuplicateInstitutionViewModel
    {
        public Institution PrimaryInstitution { get; set; }
        public Institution DuplicateInstitution { get; set; }
        public int SimilarityScore { get; set; }
        public string MatchReason { get; set; }
    }

    public class DuplicatePractitionerViewModel
    {
        public Practitioner PrimaryPractitioner { get; set; }
        public Practitioner DuplicatePractitioner { get; set; }
        public int SimilarityScore { get; set; }
        public string MatchReason { get; set; }
    }
}

namespace ALVINEX
{
    /// <summary>
    /// A node of the role's menu tree as the security matrix page shows it.
    /// </summary>
    public class MenuModel
    {
        public int id { get; set; }
        public string text { get; set; }
        /// <summary>
        /// The @ escapes the C# keyword, so the property is named checked, matching the lowercase
        /// id, text and children.
        /// </summary>
        public bool @checked { get; set; }
        public List<MenuModel> children { get; set; } = new();
    }

    public static class Startup
    {
        /// <summary>
        /// Controllers pass this as the event id to LogError. It equals AppLogging.ErrorTemplate,
        /// which is 3000.
        /// </summary>
        public const int EventId = AppLogging.ErrorTemplate;
    }

    public static class AppLogging
    {
        public const int ErrorTemplate = 3000;
    }

    public enum Status
    {
        /// <summary>
        /// Only Active is defined, with the value 1.
        /// </summary>
        Active = 1
    }
}
