/*
 * Holds one institution record as lookup ids plus display objects for the related type, council,
 * status and nature. InstitutionBL fills it from a data reader, and DisplayNames builds a label
 * from two of its fields.
 */
using System;
using TALTETRA.Dto;

namespace TALTETRA
{
    public class Institution
    {
        public int InstitutionId { get; set; }
        public int? InstitutionTypeId { get; set; }
        public int? InstitutionSubTypeId { get; set; }
        public int? DesignationTypeId { get; set; }
        public int? InstitutionNatureId { get; set; }
        public int? InstitutionClassId { get; set; }
        public int? CouncilId { get; set; }
        public int? StatusId { get; set; }
        public string InstitutionName { get; set; }
        public string InstitutionName1 { get; set; }
        public string RegistrationNumber { get; set; }
        /// <summary>
        /// Filled by InstitutionBL's row mappers as number, pipe, name, for example "R-12 |
        /// Clinic".
        /// </summary>
        public string RegistrationNumberAndName { get; set; }
        public DateTime? RegistrationDate {get;set;}
        public string InstitutionCode { get; set; }
        public bool Active { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
        public InstitutionType InstitutionType { get; set; }
        public InstitutionSubType InstitutionSubType { get; set; }
        public InstitutionNature InstitutionNature { get; set; }
        public DesignationType DesignationType { get; set; }
        public Council Council { get; set; }
        public RegistrationStatus Status { get; set; }
        public InstitutionAddress Address { get; set; }
        public InstitutionEmail Email { get; set; }
        public InstitutionPhone Phone { get; set; }
        public InstitutionClass Class { get; set; }
        public string Conditions { get; set; }
        /// <summary>
        /// Null parts join as empty strings, so name "Clinic" with a null RegistrationNumber gives
        /// "Clinic " with a trailing space.
        /// </summary>
        public string DisplayNames => InstitutionName + " " + RegistrationNumber;
    }
}
