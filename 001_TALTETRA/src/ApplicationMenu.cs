/*
 * Plain data holder for one menu entry: caption, description, link target (URL or controller and
 * action), icons, badge, CSS class, ordering position, an optional parent reference and audit
 * fields. It has no behaviour; RoleMenu points at one of these through its Menu property.
 */
namespace TALTETRA
{
    public class ApplicationMenu
    {
        public int MenuId
        { get; set; }
        /// <summary>
        /// Nullable, so an entry can be stored with no parent value at all.
        /// </summary>
        public int? ParentId
        { get; set; }
        public short Position
        { get; set; }
        public bool? HighLight
        { get; set; }
        public bool Active
        { get; set; }
        public string MenuCaption
        { get; set; }
        public string MenuDescription
        { get; set; }
        public string NavigationUrl
        { get; set; }
        public string Controller
        { get; set; }        
        public string ActionName
        { get; set; }
        public string DefaultIcon
        { get; set; }
        public string MenuImage
        { get; set; }
        public string MenuLabel
        { get; set; }
        public string MenuBadge
        { get; set; }
        public string OnMouseOverIcon
        { get; set; }
        public string OnMouseOutIcon
        { get; set; }
        public string CssClass
        { get; set; }
        public string CreatedBy
        { get; set; }
        public string UpdatedBy
        { get; set; }        
        /// <summary>
        /// Non-nullable creation time, while DateLastUpdatedUtc may stay null when no update has
        /// been recorded.
        /// </summary>
        public DateTime DateCreatedUtc
        { get; set; }
        public DateTime? DateLastUpdatedUtc
        { get; set; }
    }
}
