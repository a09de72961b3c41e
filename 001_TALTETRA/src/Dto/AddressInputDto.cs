namespace TALTETRA.Dto
{
    /// <summary>
    /// Address input for institution, person and organisation addresses; also the address part of
    /// an institution registration.
    /// </summary>
    public class AddressInputDto
    {
        public Guid AddressId { get; set; }
        public int AddressTypeId { get; set; }
        public int? CityId { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string AddressLine4 { get; set; }
        public string PostalCode { get; set; }
        public decimal? GPSLongitude { get; set; }
        public decimal? GPSLatitude { get; set; }
        public int InstitutionId { get; set; }
        public int PersonId { get; set; }
        public int OrganisationId { get; set; }
        public bool Active { get; set; }
    }
}
