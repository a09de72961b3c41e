-- Part 2 functions (PostgreSQL stand-ins for the stored procedures): institutions, contacts, addresses, practitioners, applications, comments.
-- Lifecycle procedures set the RegistrationStatus named 'Registered', 'Pending Inspection', 'Inspected', 'Approved', 'Pending Renewal', 'Closed' (unchanged when absent).
SET check_function_bodies = off;

CREATE TYPE part2_institution AS (Active boolean, InstitutionTypeId integer, InstitutionSubTypeId integer, DesignationTypeId integer,
  CouncilId integer, InstitutionId integer, InstitutionNatureId integer, InstitutionClassId integer, InstitutionTypeName text, InstitutionCode text,
  InstitutionSubTypeName text, DesignationTypeName text, CouncilName text, StatusId integer, InstitutionName text, RegistrationNumber text,
  RegistrationDate timestamp, StatusName text, NatureOfInstitution text, Conditions text, TotalCount integer, FilteredCount integer);
CREATE TYPE part2_address AS (Active boolean, AddressId uuid, AddressTypeName text, AddressTypeId integer, CityName text, CountryId integer,
  ProvinceId integer, ProvinceName text, CountryName text, CityId integer, AddressLine1 text, AddressLine2 text, AddressLine3 text,
  AddressLine4 text, PostalCode text, GPSLatitude text, GPSLongitude text);
CREATE TYPE part2_email AS (EmailId uuid, EmailTypeName text, EmailTypeId integer, EmailAddress text, IsPrimary boolean);
CREATE TYPE part2_phone AS (PhoneId uuid, CountryId integer, PhoneTypeName text, PhoneTypeId integer, CountryName text, TelephoneDialCode text,
  Number text, IsPrimary boolean);
CREATE TYPE part2_practitioner AS (GenderName text, GenderId integer, PersonId bigint, PractitionerId bigint, FirstName text, MiddleName text,
  LastName text, EmailAddress text, TitleName text, TitleId integer, DateOfBirth timestamp, PracticeNumber text, PracticeStartDate timestamp,
  ProfessionId integer, RaceName text, RaceId integer, StatusName text, StatusId integer, ProfessionName text, PrimaryContact boolean,
  TotalCount integer, FilteredCount integer);
CREATE TYPE part2_application AS (ApplicationId integer, CouncilId integer, CouncilName text, InstitutionName text, PractitionerFirstname text,
  PractitionerSurname text, InstitutionNatureId integer, NatureOfInstitution text, ApplicationNatureId integer, NatureOfApplication text,
  StatusId integer, StatusName text, Active boolean);
CREATE TYPE part2_approval AS (CouncilName text, InstitutionId integer, InstitutionName text, RegistrationNumber text, RegistrationDate timestamp,
  StatusName text, InstitutionClassName text);
CREATE TYPE part2_renewal AS (CouncilCode text, CouncilName text, InstitutionId integer, InstitutionName text, RegistrationNumber text,
  RegistrationDate timestamp, CategoryName text, DatePaidUtc timestamp, CurrencyName text, CurrencyCode text, CurrencyCulture text,
  CurrencySymbol text, CurrencyId integer, DiscountPercentage numeric, DateIssuedUtc timestamp, ExchangeRate numeric, InvoiceNumber text,
  StatusName text, StatusId integer, TotalExcludingVAT numeric, TotalIncludingVAT numeric, VATPercentage numeric, RenewalId bigint,
  InvoiceId bigint, RenewalDate timestamp);
CREATE TYPE part2_unit AS (UnitId bigint, UnitSubTypeId integer, InstitutionUnitHeadId bigint, UnitSubTypeName text, PersonId bigint,
  ProfessionId integer, FirstName text, MiddleName text, LastName text, ProfessionName text, UnitName text);

-- helpers
CREATE FUNCTION part2_inst(p_active boolean, p_status text, p_search text) RETURNS SETOF part2_institution LANGUAGE sql AS $$
SELECT i.Active, i.InstitutionTypeId, i.InstitutionSubTypeId, i.DesignationTypeId, i.CouncilId, i.InstitutionId, i.InstitutionNatureId,
  i.InstitutionClassId, t.InstitutionTypeName, i.InstitutionCode, st.InstitutionSubTypeName, d.DesignationTypeName, c.CouncilName, i.StatusId,
  i.InstitutionName, i.RegistrationNumber, i.RegistrationDate, s.StatusName, n.NatureOfInstitution, i.Conditions,
  (SELECT count(*) FROM Institution b LEFT JOIN RegistrationStatus bs ON bs.StatusId = b.StatusId
    WHERE (p_active IS NULL OR b.Active = p_active) AND (coalesce(p_status, '') = '' OR lower(bs.StatusName) = lower(p_status)))::integer,
  (count(*) OVER ())::integer
FROM Institution i LEFT JOIN InstitutionType t ON t.InstitutionTypeId = i.InstitutionTypeId
  LEFT JOIN InstitutionSubType st ON st.InstitutionSubTypeId = i.InstitutionSubTypeId
  LEFT JOIN DesignationType d ON d.DesignationTypeId = i.DesignationTypeId LEFT JOIN Council c ON c.CouncilId = i.CouncilId
  LEFT JOIN RegistrationStatus s ON s.StatusId = i.StatusId LEFT JOIN InstitutionNature n ON n.InstitutionNatureId = i.InstitutionNatureId
WHERE (p_active IS NULL OR i.Active = p_active) AND (coalesce(p_status, '') = '' OR lower(s.StatusName) = lower(p_status))
  AND (coalesce(p_search, '') = '' OR concat_ws('|', i.InstitutionName, i.RegistrationNumber, i.InstitutionCode, t.InstitutionTypeName,
    st.InstitutionSubTypeName, d.DesignationTypeName, c.CouncilName, s.StatusName) ILIKE '%' || p_search || '%') $$;

CREATE FUNCTION part2_inst_page(p_active boolean, p_page integer, p_size integer, p_search text, p_col text, p_dir text, p_status text)
RETURNS SETOF part2_institution LANGUAGE sql AS $$
SELECT r.* FROM part2_inst(p_active, p_status, p_search) r, LATERAL (SELECT lower(coalesce(p_col, '')) AS c) x,
  LATERAL (SELECT CASE WHEN c LIKE 'registrationn%' THEN r.RegistrationNumber WHEN c LIKE 'registrationd%' THEN to_char(r.RegistrationDate, 'YYYYMMDDHH24MISS')
    WHEN c LIKE 'institutiontype%' THEN r.InstitutionTypeName WHEN c LIKE 'institutionsub%' THEN r.InstitutionSubTypeName
    WHEN c LIKE 'designation%' THEN r.DesignationTypeName WHEN c LIKE 'council%' THEN r.CouncilName WHEN c LIKE 'status%' THEN r.StatusName
    ELSE r.InstitutionName END AS k) s
ORDER BY CASE WHEN lower(p_dir) = 'desc' THEN s.k END DESC, s.k, r.InstitutionId
LIMIT CASE WHEN p_size > 0 THEN p_size END OFFSET greatest(p_page - 1, 0) * greatest(p_size, 0) $$;

CREATE FUNCTION part2_setstatus(p_id integer, p_status text, p_by text, p_ok boolean) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Institution SET UpdatedBy = p_by, DateLastUpdatedUtc = now(),
    StatusId = coalesce((SELECT StatusId FROM RegistrationStatus WHERE lower(StatusName) = lower(p_status) LIMIT 1), StatusId),
    RegistrationDate = CASE WHEN p_status = 'Registered' THEN coalesce(RegistrationDate, now()) ELSE RegistrationDate END
  WHERE InstitutionId = p_id AND p_ok RETURNING 1)
SELECT count(*)::integer FROM u $$;

CREATE FUNCTION part2_addr(p_audit boolean) RETURNS SETOF part2_address LANGUAGE sql AS $$
SELECT coalesce(a.Active, true), a.AddressId, coalesce(t.AddressTypeName, ''), coalesce(a.AddressTypeId, 0), c.CityName, coalesce(c.CountryId, 0),
  c.ProvinceId, p.ProvinceName, coalesce(co.CountryName, ''), coalesce(a.CityId, 0), a.AddressLine1, a.AddressLine2, a.AddressLine3, a.AddressLine4,
  a.PostalCode, a.GPSLatitude::text, a.GPSLongitude::text
FROM (SELECT 0::bigint k, AddressId, AddressTypeId, CityId, AddressLine1, AddressLine2, AddressLine3, AddressLine4, PostalCode, GPSLongitude,
    GPSLatitude, Active FROM Address WHERE NOT p_audit
  UNION ALL SELECT AuditId, AddressId, AddressTypeId, CityId, AddressLine1, AddressLine2, AddressLine3, AddressLine4, PostalCode, GPSLongitude,
    GPSLatitude, Active FROM AddressAudit WHERE p_audit) a
  LEFT JOIN AddressType t ON t.AddressTypeId = a.AddressTypeId LEFT JOIN City c ON c.CityId = a.CityId
  LEFT JOIN Province p ON p.ProvinceId = c.ProvinceId LEFT JOIN Country co ON co.CountryId = c.CountryId
ORDER BY a.k $$;

CREATE FUNCTION part2_address_audit() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO AddressAudit(AddressId, AddressTypeId, CityId, AddressLine1, AddressLine2, AddressLine3, AddressLine4, PostalCode, GPSLongitude,
    GPSLatitude, Active, CreatedBy)
  VALUES (NEW.AddressId, NEW.AddressTypeId, NEW.CityId, NEW.AddressLine1, NEW.AddressLine2, NEW.AddressLine3, NEW.AddressLine4, NEW.PostalCode,
    NEW.GPSLongitude, NEW.GPSLatitude, NEW.Active, coalesce(NEW.UpdatedBy, NEW.CreatedBy));
  RETURN NULL;
END $$;
CREATE TRIGGER address_audit AFTER INSERT OR UPDATE ON Address FOR EACH ROW EXECUTE FUNCTION part2_address_audit();

CREATE FUNCTION part2_email(p_all boolean) RETURNS SETOF part2_email LANGUAGE sql AS $$
SELECT e.EmailId, t.EmailTypeName, e.EmailTypeId, e.EmailAddress, e.IsPrimary
FROM ContactEmail e LEFT JOIN EmailType t ON t.EmailTypeId = e.EmailTypeId WHERE p_all OR e.Active ORDER BY e.IsPrimary DESC, e.DateCreatedUtc $$;

CREATE FUNCTION part2_phone(p_all boolean) RETURNS SETOF part2_phone LANGUAGE sql AS $$
SELECT ph.PhoneId, coalesce(ph.CountryId, 0), coalesce(t.PhoneTypeName, ''), ph.PhoneTypeId, coalesce(c.CountryName, ''), c.TelephoneDialCode,
  coalesce(ph.Number, ''), coalesce(ph.IsPrimary, false)
FROM ContactPhone ph LEFT JOIN PhoneType t ON t.PhoneTypeId = ph.PhoneTypeId LEFT JOIN Country c ON c.CountryId = ph.CountryId
WHERE p_all OR ph.Active ORDER BY ph.IsPrimary DESC, ph.DateCreatedUtc $$;

CREATE FUNCTION part2_prac(p_institutionid integer, p_search text) RETURNS SETOF part2_practitioner LANGUAGE sql AS $$
SELECT g.GenderName, p.GenderId, p.PersonId, pr.PractitionerId, coalesce(p.FirstName, ''), p.MiddleName, coalesce(p.LastName, ''),
  (SELECT e.EmailAddress FROM PersonEmail pe JOIN ContactEmail e ON e.EmailId = pe.EmailId WHERE pe.PersonId = p.PersonId AND e.Active
    ORDER BY e.IsPrimary DESC, e.DateCreatedUtc LIMIT 1),
  t.TitleName, p.TitleId, p.DateOfBirth, pr.PracticeNumber, pr.PracticeStartDate, pr.ProfessionId, r.RaceName, p.RaceId, s.StatusName, pr.StatusId,
  f.ProfessionName, coalesce(pi.PrimaryContact, false), (SELECT count(*) FROM Practitioner)::integer, (count(*) OVER ())::integer
FROM Practitioner pr JOIN Person p ON p.PersonId = pr.PersonId
  LEFT JOIN PractitionerInstitution pi ON pi.PractitionerId = pr.PractitionerId AND pi.InstitutionId = p_institutionid
  LEFT JOIN Gender g ON g.GenderId = p.GenderId LEFT JOIN Title t ON t.TitleId = p.TitleId LEFT JOIN Race r ON r.RaceId = p.RaceId
  LEFT JOIN PractitionerStatus s ON s.StatusId = pr.StatusId LEFT JOIN Profession f ON f.ProfessionId = pr.ProfessionId
WHERE (p_institutionid IS NULL OR pi.PractitionerId IS NOT NULL)
  AND (coalesce(p_search, '') = '' OR concat_ws('|', p.FirstName, p.MiddleName, p.LastName, pr.PracticeNumber, f.ProfessionName, s.StatusName,
    t.TitleName) ILIKE '%' || p_search || '%') $$;

-- Institution
CREATE FUNCTION Proc_Institution_GetById(p_institutionid integer) RETURNS SETOF part2_institution LANGUAGE sql AS $$
SELECT * FROM part2_inst(NULL, NULL, NULL) WHERE InstitutionId = p_institutionid $$;
CREATE FUNCTION Proc_Institution_GetByStatus(p_active boolean) RETURNS SETOF part2_institution LANGUAGE sql AS $$
SELECT * FROM part2_inst(p_active, NULL, NULL) ORDER BY InstitutionName $$;
CREATE FUNCTION Proc_Institution_GetByStatus_V2(Active boolean, PageNumber integer, PageSize integer, SearchTerm text, SortColumn text, SortOrder text)
RETURNS SETOF part2_institution LANGUAGE sql AS $$ SELECT * FROM part2_inst_page($1, $2, $3, $4, $5, $6, NULL) $$;
CREATE FUNCTION Proc_Institution_GetByFilteredStatus_V2(Active boolean, PageNumber integer, PageSize integer, SearchTerm text, SortColumn text,
  status text, SortOrder text) RETURNS SETOF part2_institution LANGUAGE sql AS $$ SELECT * FROM part2_inst_page($1, $2, $3, $4, $5, $7, $6) $$;
CREATE FUNCTION Proc_Institution_GetByPractitionerId(p_practitionerid bigint, p_active boolean) RETURNS SETOF part2_institution LANGUAGE sql AS $$
SELECT * FROM part2_inst(p_active, NULL, NULL)
WHERE InstitutionId IN (SELECT InstitutionId FROM PractitionerInstitution WHERE PractitionerId = p_practitionerid) ORDER BY InstitutionName $$;
CREATE FUNCTION Proc_Institution_GetAllByFeeId(p_feeid integer, p_active boolean)
RETURNS TABLE(InstitutionId integer, InstitutionName text, RegistrationNumber text) LANGUAGE sql AS $$
SELECT i.InstitutionId, i.InstitutionName, coalesce(i.RegistrationNumber, '') FROM Institution i JOIN Fee f ON f.FeeId = p_feeid
WHERE i.Active = p_active AND coalesce(f.InstitutionClassId, 0) IN (0, i.InstitutionClassId)
  AND coalesce(f.InstitutionSubTypeId, 0) IN (0, i.InstitutionSubTypeId) ORDER BY i.InstitutionName $$;

CREATE FUNCTION Proc_Institution_Insert(p_institutiontypeid integer, p_institutionsubtypeid integer, p_designationtypeid integer, p_councilid integer,
  p_institutionname text, p_registrationnumber text, p_registrationdate timestamp, p_institutionnatureid integer, p_institutionclassid integer,
  p_statusid integer, p_addressline1 text, p_addressline2 text, p_addressline3 text, p_addressline4 text, p_postalcode text, p_cityid integer,
  p_number text, p_emailaddress text, p_createdby text) RETURNS integer LANGUAGE plpgsql AS $$
DECLARE v integer;
BEGIN
  INSERT INTO Institution(InstitutionTypeId, InstitutionSubTypeId, DesignationTypeId, CouncilId, InstitutionName, RegistrationNumber,
    RegistrationDate, InstitutionNatureId, InstitutionClassId, StatusId, CreatedBy)
  VALUES (p_institutiontypeid, p_institutionsubtypeid, p_designationtypeid, p_councilid, p_institutionname, nullif(p_registrationnumber, ''),
    p_registrationdate, p_institutionnatureid, p_institutionclassid, p_statusid, p_createdby)
  ON CONFLICT (RegistrationNumber) DO NOTHING RETURNING InstitutionId INTO v;
  IF v IS NULL THEN RETURN 0; END IF;
  INSERT INTO InstitutionAddress(AddressId, InstitutionId)
  SELECT Proc_Address_Insert((SELECT AddressTypeId FROM AddressType ORDER BY AddressTypeName ILIKE '%physical%' DESC, AddressTypeId LIMIT 1),
    p_cityid, p_addressline1, p_addressline2, p_addressline3, p_addressline4, p_postalcode, NULL, NULL, p_createdby), v;
  IF coalesce(p_number, '') <> '' THEN
    INSERT INTO InstitutionPhone(PhoneId, InstitutionId) SELECT Proc_ContactPhone_Insert(NULL,
      coalesce((SELECT CountryId FROM City WHERE CityId = p_cityid), (SELECT min(CountryId) FROM Country)), p_number, true, p_createdby), v;
  END IF;
  IF coalesce(p_emailaddress, '') <> '' THEN
    INSERT INTO InstitutionEmail(EmailId, InstitutionId) SELECT Proc_ContactEmail_Insert(NULL, p_emailaddress, true, p_createdby), v;
  END IF;
  RETURN v;
END $$;

CREATE FUNCTION Proc_Institution_Update(p_institutionid integer, p_institutiontypeid integer, p_institutionsubtypeid integer, p_designationtypeid integer,
  p_councilid integer, p_institutionname text, p_registrationnumber text, p_registrationdate timestamp, p_institutionnatureid integer,
  p_institutionclassid integer, p_statusid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Institution SET InstitutionTypeId = p_institutiontypeid, InstitutionSubTypeId = p_institutionsubtypeid,
    DesignationTypeId = p_designationtypeid, CouncilId = p_councilid, InstitutionName = p_institutionname,
    RegistrationNumber = nullif(p_registrationnumber, ''), RegistrationDate = p_registrationdate, InstitutionNatureId = p_institutionnatureid,
    InstitutionClassId = p_institutionclassid, StatusId = p_statusid, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now()
  WHERE InstitutionId = p_institutionid AND NOT EXISTS (SELECT 1 FROM Institution o WHERE o.RegistrationNumber = p_registrationnumber
    AND o.InstitutionId <> p_institutionid) RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Institution_UpdateStatus(p_institutionid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Institution SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE InstitutionId = p_institutionid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Institution_UpdateConditions(p_institutionid integer, p_conditions text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Institution SET Conditions = p_conditions, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now()
  WHERE InstitutionId = p_institutionid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Institution_DeleteByInstitutionId(InstitutionId integer, DeletedBy text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Institution SET Active = false, UpdatedBy = $2, DateLastUpdatedUtc = now() WHERE Institution.InstitutionId = $1 RETURNING 1)
SELECT count(*)::integer FROM u $$;

CREATE FUNCTION Proc_Institution_Register(p_institutionid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
SELECT part2_setstatus(p_institutionid, 'Registered', p_updatedby,
  EXISTS (SELECT 1 FROM InstitutionAddress WHERE InstitutionId = p_institutionid)
  AND EXISTS (SELECT 1 FROM InstitutionEmail WHERE InstitutionId = p_institutionid)
  AND EXISTS (SELECT 1 FROM InstitutionPhone WHERE InstitutionId = p_institutionid)) $$;
CREATE FUNCTION Proc_Institution_Renew(p_institutionid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH r AS (INSERT INTO InstitutionRenewal(InvoiceId, InstitutionId, CreatedBy)
  SELECT InvoiceId, InstitutionId, p_updatedby FROM Invoice WHERE InstitutionId = p_institutionid
    AND InvoiceId NOT IN (SELECT InvoiceId FROM InstitutionRenewal WHERE InvoiceId IS NOT NULL)
  ORDER BY DateIssuedUtc DESC, InvoiceId DESC LIMIT 1 RETURNING 1)
SELECT part2_setstatus(p_institutionid, 'Registered', p_updatedby, EXISTS (SELECT 1 FROM r)) $$;
CREATE FUNCTION Proc_Institution_Practitioner_Renew(p_institutionid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
SELECT part2_setstatus(p_institutionid, 'Pending Renewal', p_updatedby, true) $$;
CREATE FUNCTION Proc_Institution_Closure(p_institutionid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
SELECT part2_setstatus(p_institutionid, 'Closed', p_updatedby, true) $$;
CREATE FUNCTION Proc_Institution_ReOpen(p_institutionid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
SELECT part2_setstatus(p_institutionid, 'Registered', p_updatedby, true) $$;
CREATE FUNCTION Proc_Institution_Inspect(p_institutionid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
SELECT part2_setstatus(p_institutionid, 'Pending Inspection', p_updatedby, true) $$;
CREATE FUNCTION Proc_Institution_Inspected(p_institutionid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
SELECT part2_setstatus(p_institutionid, 'Inspected', p_updatedby, true) $$;
CREATE FUNCTION Proc_Institution_Approve(p_institutionid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO InstitutionApproval(InstitutionId, StatusId, CreatedBy, ApprovedBy)
SELECT InstitutionId, (SELECT StatusId FROM RegistrationStatus WHERE lower(StatusName) = 'approved' LIMIT 1), p_updatedby, p_updatedby
FROM Institution WHERE InstitutionId = p_institutionid;
SELECT part2_setstatus(p_institutionid, 'Approved', p_updatedby, true) $$;
CREATE FUNCTION Proc_Application_ExportToInstitution(p_applicationid bigint, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH a AS (UPDATE Application SET Active = false, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now()
    WHERE ApplicationId = p_applicationid AND Active RETURNING *),
  i AS (INSERT INTO Institution(CouncilId, InstitutionName, InstitutionNatureId, StatusId, CreatedBy)
    SELECT CouncilId, InstitutionName, InstitutionNatureId, StatusId, p_updatedby FROM a RETURNING InstitutionId)
SELECT coalesce((SELECT InstitutionId FROM i), 0) $$;

-- InstitutionAddress / Address
CREATE FUNCTION Proc_InstitutionAddress_GetByInstitutionId(p_institutionid bigint) RETURNS SETOF part2_address LANGUAGE sql AS $$
SELECT r.* FROM part2_addr(false) r JOIN InstitutionAddress ia ON ia.AddressId = r.AddressId WHERE ia.InstitutionId = p_institutionid AND r.Active $$;
CREATE FUNCTION Proc_InstitutionPhysicalAddress_GetByInstitutionId(p_institutionid integer) RETURNS SETOF part2_address LANGUAGE sql AS $$
SELECT * FROM Proc_InstitutionAddress_GetByInstitutionId(p_institutionid) ORDER BY AddressTypeName ILIKE '%physical%' DESC $$;
CREATE FUNCTION Proc_InstitutionAddress_Insert(p_addressid uuid, p_institutionid integer) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO InstitutionAddress(AddressId, InstitutionId) VALUES (p_addressid, p_institutionid) ON CONFLICT DO NOTHING RETURNING 1)
SELECT count(*)::integer FROM i $$;
CREATE FUNCTION Proc_Address_GetById(p_addressid uuid) RETURNS SETOF part2_address LANGUAGE sql AS $$
SELECT * FROM part2_addr(false) WHERE AddressId = p_addressid $$;
CREATE FUNCTION Proc_AddressAudit_GetByAddressId(p_addressid uuid) RETURNS SETOF part2_address LANGUAGE sql AS $$
SELECT * FROM part2_addr(true) WHERE AddressId = p_addressid $$;
CREATE FUNCTION Proc_Address_Insert(p_addresstypeid integer, p_cityid integer, p_addressline1 text, p_addressline2 text, p_addressline3 text,
  p_addressline4 text, p_postalcode text, p_gpslongitude numeric, p_gpslatitude numeric, p_createdby text) RETURNS uuid LANGUAGE sql AS $$
INSERT INTO Address(AddressTypeId, CityId, AddressLine1, AddressLine2, AddressLine3, AddressLine4, PostalCode, GPSLongitude, GPSLatitude, CreatedBy)
VALUES (p_addresstypeid, p_cityid, p_addressline1, p_addressline2, p_addressline3, p_addressline4, p_postalcode, p_gpslongitude, p_gpslatitude, p_createdby)
RETURNING AddressId $$;
CREATE FUNCTION Proc_Address_Update(p_addressid uuid, p_addresstypeid integer, p_cityid integer, p_addressline1 text, p_addressline2 text,
  p_addressline3 text, p_addressline4 text, p_postalcode text, p_gpslongitude numeric, p_gpslatitude numeric, p_updatedby text)
RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Address SET AddressTypeId = p_addresstypeid, CityId = p_cityid, AddressLine1 = p_addressline1, AddressLine2 = p_addressline2,
    AddressLine3 = p_addressline3, AddressLine4 = p_addressline4, PostalCode = p_postalcode, GPSLongitude = p_gpslongitude,
    GPSLatitude = p_gpslatitude, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE AddressId = p_addressid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Address_UpdateStatus(p_addressid uuid, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Address SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE AddressId = p_addressid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_PersonAddress_GetByPersonId(p_personid bigint) RETURNS SETOF part2_address LANGUAGE sql AS $$
SELECT r.* FROM part2_addr(false) r JOIN PersonAddress pa ON pa.AddressId = r.AddressId WHERE pa.PersonId = p_personid AND r.Active $$;
CREATE FUNCTION Proc_PersonAddress_Insert(p_addressid uuid, p_personid bigint) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO PersonAddress(AddressId, PersonId) VALUES (p_addressid, p_personid) ON CONFLICT DO NOTHING RETURNING 1)
SELECT count(*)::integer FROM i $$;

-- InstitutionApproval / InstitutionRenewal
CREATE FUNCTION Proc_InstitutionApproval_GetByInstitutionId(p_institutionid bigint) RETURNS SETOF part2_approval LANGUAGE sql AS $$
SELECT r.CouncilName, r.InstitutionId, r.InstitutionName, coalesce(r.RegistrationNumber, ''), r.RegistrationDate, s.StatusName, c.InstitutionClassName
FROM InstitutionApproval a JOIN part2_inst(NULL, NULL, NULL) r ON r.InstitutionId = a.InstitutionId
  LEFT JOIN RegistrationStatus s ON s.StatusId = a.StatusId LEFT JOIN InstitutionClass c ON c.InstitutionClassId = r.InstitutionClassId
WHERE p_institutionid IS NULL OR a.InstitutionId = p_institutionid ORDER BY a.ApprovalDate DESC $$;
CREATE FUNCTION Proc_InstitutionApproval_GetAll() RETURNS SETOF part2_approval LANGUAGE sql AS $$
SELECT * FROM Proc_InstitutionApproval_GetByInstitutionId(NULL) $$;
CREATE FUNCTION Proc_InstitutionRenewal_GetByPractionerId(p_practionerid bigint) RETURNS SETOF part2_renewal LANGUAGE sql AS $$
SELECT c.CouncilCode, c.CouncilName, i.InstitutionId, i.InstitutionName, coalesce(i.RegistrationNumber, ''), i.RegistrationDate, fc.CategoryName,
  v.DatePaidUtc, coalesce(cu.CurrencyName, ''), coalesce(cu.CurrencyCode, ''), cu.CurrencyCulture, coalesce(cu.CurrencySymbol, ''),
  coalesce(v.CurrencyId, 0), v.DiscountPercentage, coalesce(v.DateIssuedUtc, r.RenewalDate), v.ExchangeRate, v.InvoiceNumber, s.StatusName,
  v.StatusId, coalesce(v.TotalExcludingVAT, 0), coalesce(v.TotalIncludingVAT, 0), v.VATPercentage, r.RenewalId, r.InvoiceId, r.RenewalDate
FROM InstitutionRenewal r JOIN Institution i ON i.InstitutionId = r.InstitutionId JOIN Invoice v ON v.InvoiceId = r.InvoiceId
  LEFT JOIN Council c ON c.CouncilId = i.CouncilId LEFT JOIN FeeCategory fc ON fc.CategoryId = v.CategoryId
  LEFT JOIN Currency cu ON cu.CurrencyId = v.CurrencyId LEFT JOIN InvoiceStatus s ON s.StatusId = v.StatusId
WHERE p_practionerid IS NULL OR r.InstitutionId IN (SELECT InstitutionId FROM PractitionerInstitution WHERE PractitionerId = p_practionerid)
ORDER BY r.RenewalDate DESC $$;
CREATE FUNCTION Proc_InstitutionRenewal_GetAll() RETURNS SETOF part2_renewal LANGUAGE sql AS $$
SELECT * FROM Proc_InstitutionRenewal_GetByPractionerId(NULL) $$;

-- ContactEmail / InstitutionEmail / PersonEmail
CREATE FUNCTION Proc_ContactEmail_GetById(p_emailid uuid) RETURNS SETOF part2_email LANGUAGE sql AS $$
SELECT * FROM part2_email(true) WHERE EmailId = p_emailid $$;
CREATE FUNCTION Proc_ContactEmail_Insert(p_emailtypeid integer, p_emailaddress text, p_isprimary boolean, p_createdby text) RETURNS uuid LANGUAGE sql AS $$
INSERT INTO ContactEmail(EmailTypeId, EmailAddress, IsPrimary, CreatedBy) VALUES (p_emailtypeid, p_emailaddress, p_isprimary, p_createdby) RETURNING EmailId $$;
CREATE FUNCTION Proc_ContactEmail_Update(p_emailid uuid, p_emailtypeid integer, p_emailaddress text, p_isprimary boolean, p_updatedby text)
RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE ContactEmail SET EmailTypeId = p_emailtypeid, EmailAddress = p_emailaddress, IsPrimary = p_isprimary, UpdatedBy = p_updatedby,
  DateLastUpdatedUtc = now() WHERE EmailId = p_emailid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Email_UpdateStatus(p_emailid uuid, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE ContactEmail SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE EmailId = p_emailid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_PractitionerEmailChange_Insert(p_personid bigint, p_oldemail text, p_newemail text, p_token uuid, p_isprimary boolean,
  p_emailtypeid integer, p_createdby text) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO PractitionerEmailChange(Token, PersonId, OldEmail, NewEmail, IsPrimary, EmailTypeId, CreatedBy)
  VALUES (p_token, p_personid, p_oldemail, p_newemail, p_isprimary, p_emailtypeid, p_createdby) ON CONFLICT DO NOTHING RETURNING 1)
SELECT count(*)::integer FROM i $$;
CREATE FUNCTION Proc_PractitionerEmailChange_Confirm(p_token uuid, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH t AS (UPDATE PractitionerEmailChange SET Confirmed = true, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now()
    WHERE Token = p_token AND NOT Confirmed RETURNING *),
  e AS (UPDATE ContactEmail c SET EmailAddress = t.NewEmail, UpdatedBy = coalesce(p_updatedby, t.CreatedBy), DateLastUpdatedUtc = now()
    FROM t, PersonEmail pe WHERE pe.PersonId = t.PersonId AND pe.EmailId = c.EmailId AND lower(c.EmailAddress) = lower(t.OldEmail) RETURNING 1),
  l AS (UPDATE PersonLogin pl SET UserName = t.NewEmail FROM t WHERE pl.PersonId = t.PersonId AND lower(pl.UserName) = lower(t.OldEmail) RETURNING 1)
SELECT count(*)::integer FROM t $$;
CREATE FUNCTION Proc_InstitutionEmail_GetByInstitutionId(p_institutionid integer) RETURNS SETOF part2_email LANGUAGE sql AS $$
SELECT r.* FROM part2_email(false) r JOIN InstitutionEmail ie ON ie.EmailId = r.EmailId WHERE ie.InstitutionId = p_institutionid $$;
CREATE FUNCTION Proc_InstitutionEmail_GetAll()
RETURNS TABLE(EmailId uuid, InstitutionId integer, EmailTypeId integer, EmailAddress text, IsPrimary boolean, CreatedBy text, UpdatedBy text) LANGUAGE sql AS $$
SELECT e.EmailId, ie.InstitutionId, e.EmailTypeId, e.EmailAddress, e.IsPrimary, e.CreatedBy, e.UpdatedBy
FROM InstitutionEmail ie JOIN ContactEmail e ON e.EmailId = ie.EmailId WHERE e.Active $$;
CREATE FUNCTION Proc_InstitutionEmail_Insert(p_institutionid integer, p_emailid uuid) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO InstitutionEmail(EmailId, InstitutionId) VALUES (p_emailid, p_institutionid) ON CONFLICT DO NOTHING RETURNING 1)
SELECT count(*)::integer FROM i $$;
CREATE FUNCTION Proc_PersonEmail_GetByPersonId(p_personid bigint) RETURNS SETOF part2_email LANGUAGE sql AS $$
SELECT r.* FROM part2_email(false) r JOIN PersonEmail pe ON pe.EmailId = r.EmailId WHERE pe.PersonId = p_personid $$;
CREATE FUNCTION Proc_PersonEmail_GetAll() RETURNS TABLE(PersonEmailId uuid, PersonId bigint, EmailId uuid, EmailTypeId integer, EmailAddress text,
  IsPrimary boolean, IsActive boolean, CreatedOn timestamp, CreatedBy text, UpdatedOn timestamp, UpdatedBy text) LANGUAGE sql AS $$
SELECT pe.PersonEmailId, pe.PersonId, e.EmailId, e.EmailTypeId, e.EmailAddress, e.IsPrimary, e.Active, e.DateCreatedUtc, e.CreatedBy,
  e.DateLastUpdatedUtc, e.UpdatedBy FROM PersonEmail pe JOIN ContactEmail e ON e.EmailId = pe.EmailId $$;
CREATE FUNCTION Proc_PersonEmail_Insert(p_personid bigint, p_emailid uuid) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO PersonEmail(EmailId, PersonId) VALUES (p_emailid, p_personid) ON CONFLICT DO NOTHING RETURNING 1)
SELECT count(*)::integer FROM i $$;

-- ContactPhone / InstitutionPhone / PersonPhone
CREATE FUNCTION Proc_ContactPhone_GetById(p_phoneid uuid) RETURNS SETOF part2_phone LANGUAGE sql AS $$
SELECT * FROM part2_phone(true) WHERE PhoneId = p_phoneid $$;
CREATE FUNCTION Proc_ContactPhone_Insert(p_phonetypeid integer, p_countryid integer, p_number text, p_isprimary boolean, p_createdby text)
RETURNS uuid LANGUAGE sql AS $$
INSERT INTO ContactPhone(PhoneTypeId, CountryId, Number, IsPrimary, CreatedBy) VALUES (p_phonetypeid, p_countryid, p_number, p_isprimary, p_createdby)
RETURNING PhoneId $$;
CREATE FUNCTION Proc_ContactPhone_Update(p_phoneid uuid, p_phonetypeid integer, p_countryid integer, p_number text, p_isprimary boolean,
  p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE ContactPhone SET PhoneTypeId = p_phonetypeid, CountryId = p_countryid, Number = p_number, IsPrimary = p_isprimary,
  UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE PhoneId = p_phoneid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_ContactPhone_UpdateStatus(p_phoneid uuid, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE ContactPhone SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE PhoneId = p_phoneid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_InstitutionPhone_GetByInstitutionId(p_institutionid integer) RETURNS SETOF part2_phone LANGUAGE sql AS $$
SELECT r.* FROM part2_phone(false) r JOIN InstitutionPhone ip ON ip.PhoneId = r.PhoneId WHERE ip.InstitutionId = p_institutionid $$;
CREATE FUNCTION Proc_InstitutionPhone_GetAll() RETURNS TABLE(ContactPhoneId uuid, InstitutionId integer, PhoneNumber text, PhoneTypeId integer)
LANGUAGE sql AS $$
SELECT p.PhoneId, ip.InstitutionId, p.Number, p.PhoneTypeId FROM InstitutionPhone ip JOIN ContactPhone p ON p.PhoneId = ip.PhoneId WHERE p.Active $$;
CREATE FUNCTION Proc_InstitutionPhone_Insert(p_phoneid uuid, p_institutionid integer) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO InstitutionPhone(PhoneId, InstitutionId) VALUES (p_phoneid, p_institutionid) ON CONFLICT DO NOTHING RETURNING 1)
SELECT count(*)::integer FROM i $$;
CREATE FUNCTION Proc_PersonPhone_GetByPersonId(p_personid bigint) RETURNS SETOF part2_phone LANGUAGE sql AS $$
SELECT r.* FROM part2_phone(false) r JOIN PersonPhone pp ON pp.PhoneId = r.PhoneId WHERE pp.PersonId = p_personid $$;
CREATE FUNCTION Proc_PersonPhone_GetAll() RETURNS TABLE(PersonPhoneId uuid, PersonId bigint, PhoneId uuid, PhoneTypeId integer, PhoneNumber text,
  CountryCode text, IsPrimary boolean, IsActive boolean, CreatedOn timestamp, CreatedBy text, UpdatedOn timestamp, UpdatedBy text) LANGUAGE sql AS $$
SELECT pp.PersonPhoneId, pp.PersonId, p.PhoneId, p.PhoneTypeId, p.Number, c.CountryCode, p.IsPrimary, p.Active, p.DateCreatedUtc, p.CreatedBy,
  p.DateLastUpdatedUtc, p.UpdatedBy FROM PersonPhone pp JOIN ContactPhone p ON p.PhoneId = pp.PhoneId LEFT JOIN Country c ON c.CountryId = p.CountryId $$;
CREATE FUNCTION Proc_PersonPhone_Insert(p_phoneid uuid, p_personid bigint) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO PersonPhone(PhoneId, PersonId) VALUES (p_phoneid, p_personid) ON CONFLICT DO NOTHING RETURNING 1)
SELECT count(*)::integer FROM i $$;

-- Practitioner
CREATE FUNCTION Proc_Practitioner_GetById(p_practionerid bigint) RETURNS SETOF part2_practitioner LANGUAGE sql AS $$
SELECT * FROM part2_prac(NULL, NULL) WHERE PractitionerId = p_practionerid $$;
CREATE FUNCTION Proc_Practitioner_GetByInstitutionId(p_institutionid integer) RETURNS SETOF part2_practitioner LANGUAGE sql AS $$
SELECT * FROM part2_prac(p_institutionid, NULL) ORDER BY PrimaryContact DESC, PractitionerId $$;
CREATE FUNCTION Proc_Practitioner_GetAllByInstitutionId(p_institutionid integer) RETURNS SETOF part2_practitioner LANGUAGE sql AS $$
SELECT * FROM part2_prac(p_institutionid, NULL) ORDER BY LastName, FirstName $$;
CREATE FUNCTION Proc_Practitioner_GetAllByStatus(p_status integer) RETURNS SETOF part2_practitioner LANGUAGE sql AS $$
SELECT * FROM part2_prac(NULL, NULL) WHERE StatusId = p_status ORDER BY LastName, FirstName $$;
CREATE FUNCTION Proc_Practitioner_GetAll_V2(PageNumber integer, PageSize integer, SearchTerm text, SortColumn text, SortOrder text)
RETURNS SETOF part2_practitioner LANGUAGE sql AS $$
SELECT r.* FROM part2_prac(NULL, $3) r, LATERAL (SELECT lower(coalesce($4, '')) AS c) x,
  LATERAL (SELECT CASE WHEN c LIKE 'first%' OR c LIKE 'full%' THEN r.FirstName WHEN c LIKE 'middle%' THEN r.MiddleName
    WHEN c LIKE 'prac%' THEN r.PracticeNumber WHEN c LIKE 'designation%' OR c LIKE 'profession%' THEN r.ProfessionName
    WHEN c LIKE 'status%' THEN r.StatusName WHEN c LIKE 'title%' THEN r.TitleName ELSE r.LastName END AS k) s
ORDER BY CASE WHEN lower($5) = 'desc' THEN s.k END DESC, s.k, r.PractitionerId
LIMIT CASE WHEN $2 > 0 THEN $2 END OFFSET greatest($1 - 1, 0) * greatest($2, 0) $$;
CREATE FUNCTION Proc_Practitioner_GetAllByInstitutionIdList(p_institutionlist text)
RETURNS TABLE(FirstName text, MiddleName text, LastName text, EmailAddress text) LANGUAGE sql AS $$
SELECT DISTINCT r.FirstName, r.MiddleName, r.LastName, r.EmailAddress FROM part2_prac(NULL, NULL) r
  JOIN PractitionerInstitution pi ON pi.PractitionerId = r.PractitionerId
WHERE r.EmailAddress IS NOT NULL AND pi.InstitutionId::text IN (SELECT trim(x) FROM unnest(string_to_array(p_institutionlist, ',')) x) $$;

CREATE FUNCTION Proc_Practitioner_Insert(p_genderid integer, p_raceid integer, p_titleid integer, p_firstname text, p_middlename text, p_lastname text,
  p_dateofbirth timestamp, p_professionid integer, p_practicenumber text, p_practicestartdate timestamp, p_statusid integer, p_username text,
  p_passwordsalt text, p_password text, p_loginstatusid integer, p_roleid integer, p_emailtypeid integer, p_emailaddress text, p_countryid integer,
  p_phonetypeid integer, p_number text, p_institutionid text, p_createdby text) RETURNS bigint LANGUAGE plpgsql AS $$
DECLARE v bigint;
BEGIN
  IF EXISTS (SELECT 1 FROM PersonEmail pe JOIN ContactEmail e ON e.EmailId = pe.EmailId WHERE lower(e.EmailAddress) = lower(p_emailaddress))
    OR EXISTS (SELECT 1 FROM PersonLogin WHERE lower(UserName) = lower(coalesce(p_username, p_emailaddress))) THEN RETURN -1; END IF;
  INSERT INTO Person(FirstName, MiddleName, LastName, DateOfBirth, GenderId, RaceId, TitleId, CreatedBy)
  VALUES (coalesce(p_firstname, ''), p_middlename, p_lastname, p_dateofbirth, p_genderid, p_raceid, p_titleid, p_createdby) RETURNING PersonId INTO v;
  INSERT INTO PersonLogin(PersonId, UserName, PasswordSalt, Password, StatusId, RoleId, CreatedBy)
  VALUES (v, coalesce(p_username, p_emailaddress), p_passwordsalt, p_password, p_loginstatusid, p_roleid, p_createdby);
  INSERT INTO PersonEmail(EmailId, PersonId) SELECT Proc_ContactEmail_Insert(p_emailtypeid, p_emailaddress, true, p_createdby), v;
  IF coalesce(p_number, '') <> '' THEN
    INSERT INTO PersonPhone(PhoneId, PersonId) SELECT Proc_ContactPhone_Insert(p_phonetypeid, p_countryid, p_number, true, p_createdby), v;
  END IF;
  INSERT INTO Practitioner(PractitionerId, PersonId, ProfessionId, StatusId, PracticeNumber, PracticeStartDate, CreatedBy)
  VALUES (v, v, p_professionid, p_statusid, p_practicenumber, p_practicestartdate, p_createdby);
  INSERT INTO PractitionerInstitution(PractitionerId, InstitutionId, CreatedBy)
  SELECT DISTINCT v, trim(x)::integer, p_createdby FROM unnest(string_to_array(p_institutionid, ',')) x WHERE trim(x) ~ '^[0-9]+$';
  RETURN v;
END $$;
CREATE FUNCTION Proc_Practitioner_Update(p_practitionerid bigint, p_personid bigint, p_genderid integer, p_raceid integer, p_titleid integer,
  p_firstname text, p_middlename text, p_lastname text, p_dateofbirth timestamp, p_professionid integer, p_practicenumber text,
  p_practicestartdate timestamp, p_statusid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
UPDATE Person SET GenderId = p_genderid, RaceId = p_raceid, TitleId = p_titleid, FirstName = coalesce(p_firstname, ''), MiddleName = p_middlename,
  LastName = p_lastname, DateOfBirth = p_dateofbirth, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE PersonId = p_personid;
WITH u AS (UPDATE Practitioner SET ProfessionId = p_professionid, PracticeNumber = p_practicenumber, PracticeStartDate = p_practicestartdate,
  StatusId = p_statusid, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE PractitionerId = p_practitionerid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Practitioner_DeleteByPractitionerId(PractitionerId bigint, DeletedBy text) RETURNS integer LANGUAGE sql AS $$
DELETE FROM PractitionerInstitution WHERE PractitionerInstitution.PractitionerId = $1;
WITH d AS (DELETE FROM Practitioner WHERE Practitioner.PractitionerId = $1 RETURNING 1) SELECT count(*)::integer FROM d $$;

-- PractitionerInstitution
CREATE FUNCTION Proc_PractitionerInstitution_Insert(p_practitionerid bigint, p_institutionid integer, p_createdby text) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO PractitionerInstitution(PractitionerId, InstitutionId, CreatedBy) VALUES (p_practitionerid, p_institutionid, p_createdby)
  ON CONFLICT DO NOTHING RETURNING 1)
SELECT count(*)::integer FROM i $$;
CREATE FUNCTION Proc_PractitionerInstitution_InsertBulk(p_practitionerid bigint, p_dataxml text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO PractitionerInstitution(PractitionerId, InstitutionId, CreatedBy)
  SELECT DISTINCT p_practitionerid, trim(x::text)::integer, p_createdby FROM unnest(xpath('/Items/Item/Id/text()', p_dataxml::xml)) x
  WHERE trim(x::text) ~ '^[0-9]+$' ON CONFLICT DO NOTHING RETURNING 1)
SELECT count(*)::integer FROM i $$;
CREATE FUNCTION Proc_PractitionerInstitution_GetById(p_practitionerid bigint) RETURNS TABLE(StartDate timestamp, EndDate timestamp, InstitutionTypeName text,
  InstitutionSubTypeName text, DesignationTypeName text, CouncilName text, InstitutionName text, RegistrationNumber text, RegistrationDate timestamp,
  StatusName text, NatureOfInstitution text, InstitutionId integer, PractitionerId bigint, PractitionerInstitutionId bigint) LANGUAGE sql AS $$
SELECT pi.StartDate, pi.EndDate, r.InstitutionTypeName, r.InstitutionSubTypeName, r.DesignationTypeName, r.CouncilName, r.InstitutionName,
  coalesce(r.RegistrationNumber, ''), r.RegistrationDate, r.StatusName, r.NatureOfInstitution, r.InstitutionId, pi.PractitionerId, pi.PractitionerInstitutionId
FROM PractitionerInstitution pi JOIN part2_inst(NULL, NULL, NULL) r ON r.InstitutionId = pi.InstitutionId
WHERE pi.PractitionerId = p_practitionerid ORDER BY r.InstitutionName $$;
CREATE FUNCTION Proc_PractitionerInstitution_Delete(p_practitionerinstitutionid bigint) RETURNS integer LANGUAGE sql AS $$
WITH d AS (DELETE FROM PractitionerInstitution WHERE PractitionerInstitutionId = p_practitionerinstitutionid RETURNING 1) SELECT count(*)::integer FROM d $$;
CREATE FUNCTION Proc_InstitutionPractitioner_Insert(p_institutionid integer, p_practitionerid integer, p_createdby text) RETURNS integer LANGUAGE sql AS $$
SELECT Proc_PractitionerInstitution_Insert(p_practitionerid, p_institutionid, p_createdby) $$;
CREATE FUNCTION Proc_InstitutionPractitioner_Delete(p_institutionid integer, p_practitionerid integer) RETURNS integer LANGUAGE sql AS $$
WITH d AS (DELETE FROM PractitionerInstitution WHERE InstitutionId = p_institutionid AND PractitionerId = p_practitionerid RETURNING 1)
SELECT count(*)::integer FROM d $$;
CREATE FUNCTION Proc_PractitionerInstitution_UpdateStatus(p_institutionid integer, p_practitionerid integer, p_isprimarycontact boolean)
RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE PractitionerInstitution SET PrimaryContact = p_isprimarycontact, DateLastUpdatedUtc = now()
  WHERE InstitutionId = p_institutionid AND PractitionerId = p_practitionerid RETURNING 1)
SELECT count(*)::integer FROM u $$;

-- Application
CREATE FUNCTION Proc_Application_GetByStatus(p_active boolean) RETURNS SETOF part2_application LANGUAGE sql AS $$
SELECT a.ApplicationId, coalesce(a.CouncilId, 0), coalesce(c.CouncilName, ''), coalesce(a.InstitutionName, ''), a.PractitionerFirstname,
  a.PractitionerSurname, coalesce(a.InstitutionNatureId, 0), coalesce(n.NatureOfInstitution, ''), coalesce(a.ApplicationNatureId, 0),
  coalesce(an.NatureOfApplication, ''), coalesce(a.StatusId, 0), coalesce(s.StatusName, ''), coalesce(a.Active, true)
FROM Application a LEFT JOIN Council c ON c.CouncilId = a.CouncilId LEFT JOIN InstitutionNature n ON n.InstitutionNatureId = a.InstitutionNatureId
  LEFT JOIN ApplicationNature an ON an.ApplicationNatureId = a.ApplicationNatureId LEFT JOIN RegistrationStatus s ON s.StatusId = a.StatusId
WHERE p_active IS NULL OR a.Active = p_active ORDER BY a.ApplicationId DESC $$;
CREATE FUNCTION Proc_Application_GetById(p_applicationid integer) RETURNS SETOF part2_application LANGUAGE sql AS $$
SELECT * FROM Proc_Application_GetByStatus(NULL) WHERE ApplicationId = p_applicationid $$;
CREATE FUNCTION Proc_Application_Insert(p_councilid integer, p_institutionname text, p_practitionerfirstname text, p_practitionersurname text,
  p_institutionnatureid integer, p_applicationnatureid integer, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO Application(CouncilId, InstitutionName, PractitionerFirstname, PractitionerSurname, InstitutionNatureId, ApplicationNatureId, StatusId, CreatedBy)
VALUES (p_councilid, p_institutionname, p_practitionerfirstname, p_practitionersurname, p_institutionnatureid, p_applicationnatureid,
  (SELECT min(StatusId) FROM RegistrationStatus), p_createdby) RETURNING ApplicationId $$;
CREATE FUNCTION Proc_Application_Update(p_applicationid integer, p_councilid integer, p_institutionname text, p_practitionerfirstname text,
  p_practitionersurname text, p_institutionnatureid integer, p_applicationnatureid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Application SET CouncilId = p_councilid, InstitutionName = p_institutionname, PractitionerFirstname = p_practitionerfirstname,
  PractitionerSurname = p_practitionersurname, InstitutionNatureId = p_institutionnatureid, ApplicationNatureId = p_applicationnatureid,
  UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE ApplicationId = p_applicationid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Application_UpdateStatus(p_applicationid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Application SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE ApplicationId = p_applicationid RETURNING 1)
SELECT count(*)::integer FROM u $$;

-- Comment
CREATE FUNCTION Proc_Comment_Insert(p_institutionid integer, p_comments text, p_commenttypeid integer, p_createdby text) RETURNS bigint LANGUAGE sql AS $$
INSERT INTO Comment(InstitutionId, Comments, CommentTypeId, PersonId, CreatedBy)
VALUES (p_institutionid, p_comments, p_commenttypeid, coalesce(
  (SELECT PersonId FROM PersonLogin WHERE lower(UserName) = lower(p_createdby) LIMIT 1),
  (SELECT pe.PersonId FROM PersonEmail pe JOIN ContactEmail e ON e.EmailId = pe.EmailId WHERE lower(e.EmailAddress) = lower(p_createdby) LIMIT 1), 0),
  p_createdby) RETURNING CommentId $$;
CREATE FUNCTION Proc_Comments_GetByInstitutionId(p_institutionid integer, p_roleid integer) RETURNS TABLE(CommentId bigint, CommentTypeId integer,
  CommentTypeName text, Comments text, PersonId bigint, FirstName text, MiddleName text, LastName text, DateCreatedUtc timestamp) LANGUAGE sql AS $$
SELECT c.CommentId, coalesce(c.CommentTypeId, 0), coalesce(t.CommentTypeName, ''), coalesce(c.Comments, ''), coalesce(c.PersonId, 0), p.FirstName,
  p.MiddleName, p.LastName, c.DateCreatedUtc
FROM Comment c LEFT JOIN CommentType t ON t.CommentTypeId = c.CommentTypeId LEFT JOIN Person p ON p.PersonId = c.PersonId
WHERE c.InstitutionId = p_institutionid ORDER BY c.DateCreatedUtc DESC $$;

-- InstitutionUnit (the head's person: PersonId when > 0, names updated when given; else a new person from the names)
CREATE FUNCTION part2_head(p_personid bigint, p_firstname text, p_middlename text, p_lastname text, p_by text) RETURNS bigint LANGUAGE plpgsql AS $$
DECLARE v bigint := CASE WHEN p_personid > 0 THEN p_personid END;
BEGIN
  IF coalesce(p_firstname, p_lastname, '') = '' THEN RETURN v; END IF;
  IF v IS NULL THEN
    INSERT INTO Person(FirstName, MiddleName, LastName, CreatedBy) VALUES (coalesce(p_firstname, ''), p_middlename, p_lastname, p_by) RETURNING PersonId INTO v;
  ELSE
    UPDATE Person SET FirstName = coalesce(p_firstname, ''), MiddleName = p_middlename, LastName = p_lastname, UpdatedBy = p_by, DateLastUpdatedUtc = now()
    WHERE PersonId = v;
  END IF;
  RETURN v;
END $$;
CREATE FUNCTION Proc_InstitutionUnit_GetByInstitutionId(p_institutionid integer) RETURNS SETOF part2_unit LANGUAGE sql AS $$
SELECT u.UnitId, coalesce(u.UnitSubTypeId, 0), coalesce(u.InstitutionUnitHeadId, 0), coalesce(st.UnitSubTypeName, ''), coalesce(h.PersonId, 0),
  coalesce(h.ProfessionId, 0), p.FirstName, p.MiddleName, p.LastName, f.ProfessionName, coalesce(u.UnitName, '')
FROM InstitutionUnit u LEFT JOIN UnitSubType st ON st.UnitSubTypeId = u.UnitSubTypeId
  LEFT JOIN InstitutionUnitHead h ON h.InstitutionUnitHeadId = u.InstitutionUnitHeadId LEFT JOIN Person p ON p.PersonId = h.PersonId
  LEFT JOIN Profession f ON f.ProfessionId = h.ProfessionId
WHERE p_institutionid IS NULL OR (u.InstitutionId = p_institutionid AND u.Active) ORDER BY u.UnitName $$;
CREATE FUNCTION Proc_InstitutionUnit_GetById(p_unitid bigint) RETURNS SETOF part2_unit LANGUAGE sql AS $$
SELECT * FROM Proc_InstitutionUnit_GetByInstitutionId(NULL) WHERE UnitId = p_unitid $$;
CREATE FUNCTION Proc_InstitutionUnit_Insert(p_institutionid integer, p_unitsubtypeid integer, p_unitname text, p_personid bigint, p_firstname text,
  p_middlename text, p_lastname text, p_professionid integer, p_createdby text) RETURNS integer LANGUAGE sql AS $$
WITH h AS (INSERT INTO InstitutionUnitHead(PersonId, ProfessionId)
    VALUES (part2_head(p_personid, p_firstname, p_middlename, p_lastname, p_createdby), p_professionid) RETURNING InstitutionUnitHeadId),
  u AS (INSERT INTO InstitutionUnit(InstitutionId, UnitSubTypeId, InstitutionUnitHeadId, UnitName, CreatedBy)
    SELECT p_institutionid, p_unitsubtypeid, InstitutionUnitHeadId, p_unitname, p_createdby FROM h RETURNING UnitId)
SELECT UnitId::integer FROM u $$;
CREATE FUNCTION Proc_InstitutionUnit_Update(p_unitid bigint, p_unitsubtypeid integer, p_unitname text, p_personid bigint, p_firstname text,
  p_middlename text, p_lastname text, p_professionid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
UPDATE InstitutionUnitHead h SET PersonId = coalesce(part2_head(p_personid, p_firstname, p_middlename, p_lastname, p_updatedby), h.PersonId),
  ProfessionId = coalesce(p_professionid, h.ProfessionId) FROM InstitutionUnit u WHERE u.UnitId = p_unitid AND h.InstitutionUnitHeadId = u.InstitutionUnitHeadId;
WITH u AS (UPDATE InstitutionUnit SET UnitSubTypeId = p_unitsubtypeid, UnitName = p_unitname, UpdatedBy = p_updatedby WHERE UnitId = p_unitid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_InstitutionUnit_UpdateStatus(p_unitid bigint, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE InstitutionUnit SET Active = p_active, UpdatedBy = p_updatedby WHERE UnitId = p_unitid RETURNING 1)
SELECT count(*)::integer FROM u $$;
