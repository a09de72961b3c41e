-- Part 3 functions (PostgreSQL stand-in for the stored procedures the DALs name), with the p3_ views and helpers they share.
SET check_function_bodies = off;

CREATE VIEW p3_address AS SELECT a.AddressId, coalesce(a.Active, true) Active, coalesce(a.AddressTypeId, 0) AddressTypeId, coalesce(t.AddressTypeName, '') AddressTypeName, coalesce(a.CityId, 0) CityId,
  c.CityName, coalesce(c.CountryId, 0) CountryId, coalesce(n.CountryName, '') CountryName, c.ProvinceId, p.ProvinceName, a.AddressLine1, a.AddressLine2,
  a.AddressLine3, a.AddressLine4, a.PostalCode, a.GPSLatitude::text GPSLatitude, a.GPSLongitude::text GPSLongitude
FROM Address a LEFT JOIN AddressType t ON t.AddressTypeId = a.AddressTypeId LEFT JOIN City c ON c.CityId = a.CityId
  LEFT JOIN Province p ON p.ProvinceId = c.ProvinceId LEFT JOIN Country n ON n.CountryId = c.CountryId;
CREATE VIEW p3_organisation AS SELECT OrganisationId, OrganisationName, OrganisationCode, RegistrationNumber, coalesce(VATRegistrationNumber, '') VATRegistrationNumber,
  EmailAddress, TelephoneNumber, FaxNumber FROM Organisation;
CREATE VIEW p3_bankaccount AS SELECT b.BankAccountId, b.OrganisationId, b.AccountTypeId, b.BankId, coalesce(b.AccountName, '') AccountName,
  coalesce(b.AccountNumber, '') AccountNumber, coalesce(b.BranchName, '') BranchName, b.BranchCode, b.Active, coalesce(t.AccountTypeName, '') AccountTypeName,
  coalesce(k.BankName, '') BankName, o.OrganisationName, o.OrganisationCode, o.RegistrationNumber, o.VATRegistrationNumber, o.EmailAddress, o.TelephoneNumber, o.FaxNumber
FROM BankAccount b JOIN p3_organisation o ON o.OrganisationId = b.OrganisationId LEFT JOIN BankAccountType t ON t.AccountTypeId = b.AccountTypeId
  LEFT JOIN Bank k ON k.BankId = b.BankId;
CREATE VIEW p3_invoice AS SELECT v.*, f.CategoryName, s.StatusName, coalesce(c.CurrencyName, '') CurrencyName, coalesce(c.CurrencyCode, '') CurrencyCode,
  c.CurrencyCulture, coalesce(c.CurrencySymbol, '') CurrencySymbol, n.CouncilCode, n.CouncilName, i.InstitutionName, coalesce(i.RegistrationNumber, '') RegistrationNumber,
  i.RegistrationDate, p.PayNowReference, p.TransactionReferenceNo, p.AdditionalNotes, p.PaymentTypeId, t.PaymentTypeName
FROM Invoice v LEFT JOIN FeeCategory f ON f.CategoryId = v.CategoryId LEFT JOIN InvoiceStatus s ON s.StatusId = v.StatusId
  LEFT JOIN Currency c ON c.CurrencyId = v.CurrencyId LEFT JOIN Institution i ON i.InstitutionId = v.InstitutionId LEFT JOIN Council n ON n.CouncilId = i.CouncilId
  LEFT JOIN LATERAL (SELECT * FROM Payment WHERE InvoiceId = v.InvoiceId ORDER BY DateCreatedUtc DESC LIMIT 1) p ON true
  LEFT JOIN PaymentType t ON t.PaymentTypeId = p.PaymentTypeId;
CREATE VIEW p3_invoice_page AS SELECT 0 TotalCount, 0 FilteredCount, * FROM p3_invoice;
CREATE VIEW p3_certificate AS SELECT i.InstitutionId, i.Active, i.InstitutionName, NULL::text InstitutionName1, coalesce(i.RegistrationNumber, '') RegistrationNumber,
  i.RegistrationDate, n.CouncilName, s.StatusName, pr.FirstName, pr.LastName, pr.ProfessionName, coalesce(c.CertificateId, 0)::bigint CertificateId,
  coalesce(c.Conditions, i.Conditions) Conditions, c.SerialNo, c.CertSerialNumber, c.CertDateIssued, c.SurveyStatus
FROM Institution i LEFT JOIN Council n ON n.CouncilId = i.CouncilId LEFT JOIN RegistrationStatus s ON s.StatusId = i.StatusId
  LEFT JOIN LATERAL (SELECT * FROM Certificate WHERE InstitutionId = i.InstitutionId ORDER BY CertificateId DESC LIMIT 1) c ON true
  LEFT JOIN LATERAL (SELECT e.FirstName, e.LastName, f.ProfessionName FROM PractitionerInstitution x JOIN Practitioner p ON p.PractitionerId = x.PractitionerId
    JOIN Person e ON e.PersonId = p.PersonId LEFT JOIN Profession f ON f.ProfessionId = p.ProfessionId
    WHERE x.InstitutionId = i.InstitutionId AND x.Active ORDER BY x.PrimaryContact DESC LIMIT 1) pr ON true;
CREATE VIEW p3_document AS SELECT d.DocumentId, d.DocumentTypeId, t.DocumentTypeName, d.CategoryId, c.CategoryName, coalesce(d.DocumentFileType, '') DocumentFileType,
  coalesce(d.DocumentFileExtension, '') DocumentFileExtension, coalesce(d.DocumentName, '') DocumentName, d.DocumentDescription, coalesce(d.Data, '') Data,
  d.Active, d.InstitutionId, d.ApplicationId, d.CreatedBy, d.DateCreatedUtc
FROM Document d LEFT JOIN DocumentType t ON t.DocumentTypeId = d.DocumentTypeId LEFT JOIN DocumentCategory c ON c.CategoryId = d.CategoryId;
CREATE VIEW p3_notification AS SELECT NotificationId, PersonId, coalesce(Subject, '') Subject, coalesce(Message, '') Message, DateCreatedUtc, IsRead AS Read
FROM UserNotification;
CREATE VIEW p3_notification_page AS SELECT 0 TotalCount, 0 FilteredCount, * FROM p3_notification;

-- institutions linked to a practitioner; the callers pass the logged-in PersonId as "practitionerId"
CREATE OR REPLACE FUNCTION p3_prac_inst(bigint) RETURNS SETOF integer LANGUAGE sql AS $$
SELECT x.InstitutionId FROM PractitionerInstitution x JOIN Practitioner p ON p.PractitionerId = x.PractitionerId WHERE p.PersonId = $1 AND x.Active $$;
-- one invoice (status 2 = outstanding) for an institution, one line per fee, with the organisation's and institution's addresses
CREATE OR REPLACE FUNCTION p3_invoice_add(p_organisationid integer, p_institutionid integer, p_feeids integer[], p_descriptions text[], p_createdby text)
RETURNS bigint LANGUAGE plpgsql AS $$
DECLARE v_fee record; v_id bigint;
BEGIN
  SELECT CategoryId, CurrencyId INTO v_fee FROM Fee WHERE FeeId = p_feeids[1];
  IF NOT FOUND THEN RETURN 0; END IF;
  INSERT INTO Invoice(InstitutionId, CurrencyId, StatusId, CategoryId, CreatedBy) VALUES (p_institutionid, v_fee.CurrencyId, 2, v_fee.CategoryId, p_createdby)
    RETURNING InvoiceId INTO v_id;
  INSERT INTO InvoiceItem(InvoiceId, ItemDescription, Quantity, UnitPrice, TotalExcludingVAT, TotalIncludingVAT, CreatedBy)
    SELECT v_id, coalesce(nullif(x.d, ''), c.CategoryName, 'Fee'), 1, f.Amount, f.Amount, f.Amount, p_createdby
    FROM unnest(p_feeids, p_descriptions) x(fid, d) JOIN Fee f ON f.FeeId = x.fid LEFT JOIN FeeCategory c ON c.CategoryId = f.CategoryId;
  UPDATE Invoice SET InvoiceNumber = 'INV' || lpad(v_id::text, 6, '0'), (TotalExcludingVAT, TotalIncludingVAT) =
    (SELECT coalesce(sum(TotalExcludingVAT), 0), coalesce(sum(TotalIncludingVAT), 0) FROM InvoiceItem WHERE InvoiceId = v_id) WHERE InvoiceId = v_id;
  INSERT INTO InvoiceAddress VALUES (v_id,
    (SELECT AddressId FROM OrganisationAddress WHERE OrganisationId = p_organisationid AND Active ORDER BY OrganisationAddressId LIMIT 1),
    (SELECT AddressId FROM InstitutionAddress WHERE InstitutionId = p_institutionid LIMIT 1));
  RETURN v_id;
END $$;

-- Invoice
CREATE OR REPLACE FUNCTION Proc_Invoice_InsertWithLineItems(p_organisationid integer, p_feeids text, p_itemdescriptions text, p_dataxml text, p_createdby text)
RETURNS integer LANGUAGE sql AS $$
SELECT count(*)::integer FROM (SELECT p3_invoice_add($1, i::integer, string_to_array($2, ',')::integer[], string_to_array($3, ','), $5) r
  FROM unnest(string_to_array($4, ',')) i) x WHERE r > 0 $$;
CREATE OR REPLACE FUNCTION Proc_Invoice_Insert(p_organisationid integer, p_institutionid integer, p_categoryid integer, p_lineitemdescription text, p_createdby text)
RETURNS bigint LANGUAGE sql AS $$
SELECT p3_invoice_add($1, $2, ARRAY[(SELECT f.FeeId FROM Fee f, Institution i WHERE i.InstitutionId = $2 AND f.CategoryId = $3 AND f.Active
  AND f.InstitutionClassId IN (0, coalesce(i.InstitutionClassId, 0)) AND f.InstitutionSubTypeId IN (0, coalesce(i.InstitutionSubTypeId, 0))
  ORDER BY f.InstitutionClassId DESC, f.InstitutionSubTypeId DESC, f.UnitSubTypeId, f.FeeId LIMIT 1)], ARRAY[$4], $5) $$;
CREATE OR REPLACE FUNCTION Proc_Invoice_UpdatePaymentStatus(p_invoiceid bigint, p_exchangerate numeric, p_statusid integer, p_updatedby text)
RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Invoice SET ExchangeRate = $2, StatusId = $3, DatePaidUtc = now(), UpdatedBy = $4, DateLastUpdatedUtc = now() WHERE InvoiceId = $1 RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_Invoice_UpdateStatus(p_invoiceid bigint, p_statusid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Invoice SET StatusId = $2, UpdatedBy = $3, DateLastUpdatedUtc = now() WHERE InvoiceId = $1 RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_Invoice_GetByPractitionerId_v2(PractitionerId bigint, PageNumber integer, PageSize integer, SearchTerm text, SortColumn text, SortOrder text)
RETURNS SETOF p3_invoice_page LANGUAGE sql AS $$
SELECT (SELECT count(*) FROM p3_invoice WHERE $1 IS NULL OR InstitutionId IN (SELECT p3_prac_inst($1)))::integer, (count(*) OVER ())::integer, v.*
FROM p3_invoice v, LATERAL (SELECT CASE WHEN lower($5) = 'invoicenumber' THEN v.InvoiceNumber WHEN lower($5) = 'categoryname' THEN v.CategoryName
  WHEN lower($5) IN ('instname', 'institutionname') THEN v.InstitutionName WHEN lower($5) IN ('regno', 'registrationnumber') THEN v.RegistrationNumber
  WHEN lower($5) IN ('council', 'councilname') THEN v.CouncilName WHEN lower($5) = 'statusname' THEN v.StatusName
  WHEN lower($5) IN ('amount', 'totalincludingvat') THEN to_char(v.TotalIncludingVAT, '000000000000D00') ELSE to_char(v.DateIssuedUtc, 'YYYYMMDDHH24MISS') END k) o
WHERE ($1 IS NULL OR v.InstitutionId IN (SELECT p3_prac_inst($1)))
  AND concat_ws(' ', v.InvoiceNumber, v.InstitutionName, v.RegistrationNumber, v.CategoryName, v.StatusName, v.CouncilName) ILIKE '%' || coalesce($4, '') || '%'
ORDER BY CASE WHEN lower($6) = 'asc' THEN o.k END, CASE WHEN lower($6) <> 'asc' THEN o.k END DESC, v.InvoiceId
LIMIT CASE WHEN $3 > 0 THEN $3 END OFFSET greatest(($2 - 1) * $3, 0) $$;
CREATE OR REPLACE FUNCTION Proc_Invoice_GetAll_v2(PageNumber integer, PageSize integer, SearchTerm text, SortColumn text, SortOrder text)
RETURNS SETOF p3_invoice_page LANGUAGE sql AS $$ SELECT * FROM Proc_Invoice_GetByPractitionerId_v2(NULL, $1, $2, $3, $4, $5) $$;
CREATE OR REPLACE FUNCTION Proc_Invoice_GetAll() RETURNS SETOF p3_invoice LANGUAGE sql AS $$ SELECT * FROM p3_invoice ORDER BY DateIssuedUtc DESC $$;
CREATE OR REPLACE FUNCTION Proc_Invoice_GetById(p_invoiceid bigint) RETURNS SETOF p3_invoice LANGUAGE sql AS $$ SELECT * FROM p3_invoice WHERE InvoiceId = $1 $$;
CREATE OR REPLACE FUNCTION Proc_Invoice_GetByPractitionerId(p_practitionerid bigint) RETURNS SETOF p3_invoice LANGUAGE sql AS $$
SELECT * FROM p3_invoice WHERE InstitutionId IN (SELECT p3_prac_inst($1)) ORDER BY DateIssuedUtc DESC $$;
CREATE OR REPLACE FUNCTION Proc_InvoiceItem_GetByInvoiceId(p_invoiceid bigint) RETURNS SETOF InvoiceItem LANGUAGE sql AS $$
SELECT * FROM InvoiceItem WHERE InvoiceId = $1 ORDER BY DateCreatedUtc $$;
-- the plain address columns are the organisation's (OrganisationAddressId), the Client* ones the client's (ClientAddressId)
CREATE OR REPLACE FUNCTION Proc_InvoiceAddress_GetByInvoiceId(p_invoiceid bigint) RETURNS TABLE(InvoiceId bigint, ClientAddressId uuid, OrganisationAddressId uuid,
  AddressId uuid, AddressTypeName text, AddressTypeId integer, CityName text, CountryId integer, ProvinceName text, ProvinceId integer, CountryName text, CityId integer,
  AddressLine1 text, AddressLine2 text, AddressLine3 text, AddressLine4 text, PostalCode text, ClientAddressTypeName text, ClientAddressTypeId integer,
  ClientCityName text, ClientCountryId integer, ClientProvinceName text, ClientProvinceId integer, ClientCountryName text, ClientCityId integer,
  ClientAddressLine1 text, ClientAddressLine2 text, ClientAddressLine3 text, ClientAddressLine4 text, ClientPostalCode text) LANGUAGE sql AS $$
SELECT x.InvoiceId, coalesce(x.ClientAddressId, z), coalesce(x.OrganisationAddressId, z), coalesce(o.AddressId, z), coalesce(o.AddressTypeName, ''),
  coalesce(o.AddressTypeId, 0), o.CityName, coalesce(o.CountryId, 0), o.ProvinceName, o.ProvinceId, coalesce(o.CountryName, ''), coalesce(o.CityId, 0),
  o.AddressLine1, o.AddressLine2, o.AddressLine3, o.AddressLine4, o.PostalCode, coalesce(c.AddressTypeName, ''), coalesce(c.AddressTypeId, 0), c.CityName,
  coalesce(c.CountryId, 0), c.ProvinceName, c.ProvinceId, coalesce(c.CountryName, ''), coalesce(c.CityId, 0), c.AddressLine1, c.AddressLine2, c.AddressLine3,
  c.AddressLine4, c.PostalCode
FROM InvoiceAddress x CROSS JOIN (SELECT '00000000-0000-0000-0000-000000000000'::uuid z) e LEFT JOIN p3_address c ON c.AddressId = x.ClientAddressId
  LEFT JOIN p3_address o ON o.AddressId = x.OrganisationAddressId WHERE x.InvoiceId = $1 $$;

-- Payment
CREATE OR REPLACE FUNCTION Proc_Payment_GetByInvoiceId(p_invoiceid bigint) RETURNS SETOF Payment LANGUAGE sql AS $$
SELECT * FROM Payment WHERE InvoiceId = $1 ORDER BY DateCreatedUtc DESC $$;
CREATE OR REPLACE FUNCTION Proc_Payment_Insert(p_invoiceid bigint, p_paymenttypeid integer, p_amountpaid numeric, p_exchangeratevalue numeric, p_additionalnotes text,
  p_transactionreferenceno text, p_transactioncheckurl text, p_datepaidutc timestamp, p_createdby text) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO Payment(InvoiceId, PaymentTypeId, AmountPaid, ExchangeRateValue, AdditionalNotes, TransactionReferenceNo, TransactionCheckUrl, DatePaidUtc, CreatedBy)
  VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9) RETURNING 1) SELECT count(*)::integer FROM i $$;
CREATE OR REPLACE FUNCTION Proc_Payment_Update(p_invoiceid bigint, p_amountpaid numeric, p_transactionreferenceno text, p_paynowreference text, p_merchantfee numeric,
  p_customerfee numeric, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Payment SET AmountPaid = $2, TransactionReferenceNo = $3, PayNowReference = $4, MerchantFee = $5, CustomerFee = $6, UpdatedBy = $7,
  DatePaidUtc = coalesce(DatePaidUtc, now()), DateLastUpdatedUtc = now()
  WHERE PaymentId = (SELECT PaymentId FROM Payment WHERE InvoiceId = $1 ORDER BY DateCreatedUtc DESC LIMIT 1) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_Payment_Delete(p_invoiceid bigint) RETURNS integer LANGUAGE sql AS $$
WITH d AS (DELETE FROM Payment WHERE InvoiceId = $1 RETURNING 1) SELECT count(*)::integer FROM d $$;

-- Organisation, OrganisationAddress, BankAccount
CREATE OR REPLACE FUNCTION Proc_Organisation_Insert(p_organisationid integer, p_organisationname text, p_organisationcode text, p_registrationnumber text,
  p_vatregistrationnumber text, p_emailaddress text, p_telephonenumber text, p_faxnumber text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO Organisation(OrganisationName, OrganisationCode, RegistrationNumber, VATRegistrationNumber, EmailAddress, TelephoneNumber, FaxNumber, CreatedBy)
  VALUES ($2, $3, $4, $5, $6, $7, $8, $9) ON CONFLICT DO NOTHING RETURNING OrganisationId) SELECT coalesce(max(OrganisationId), 0) FROM i $$;
CREATE OR REPLACE FUNCTION Proc_Organisation_Update(p_organisationid integer, p_organisationname text, p_organisationcode text, p_registrationnumber text,
  p_vatregistrationnumber text, p_emailaddress text, p_telephonenumber text, p_faxnumber text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Organisation SET OrganisationName = $2, OrganisationCode = $3, RegistrationNumber = $4, VATRegistrationNumber = $5, EmailAddress = $6,
  TelephoneNumber = $7, FaxNumber = $8, UpdatedBy = $9, DateLastUpdatedUtc = now()
  WHERE OrganisationId = $1 AND NOT EXISTS (SELECT 1 FROM Organisation WHERE OrganisationName = $2 AND OrganisationId <> $1) RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_Organisation_GetAll() RETURNS SETOF p3_organisation LANGUAGE sql AS $$ SELECT * FROM p3_organisation ORDER BY OrganisationName $$;
CREATE OR REPLACE FUNCTION Proc_Organisation_GetById(p_organisationid integer) RETURNS SETOF p3_organisation LANGUAGE sql AS $$
SELECT * FROM p3_organisation WHERE OrganisationId = $1 $$;
CREATE OR REPLACE FUNCTION Proc_OrganisationAddress_GetByOrgId(p_organisationid integer) RETURNS SETOF p3_address LANGUAGE sql AS $$
SELECT a.* FROM p3_address a JOIN OrganisationAddress o ON o.AddressId = a.AddressId WHERE o.OrganisationId = $1 AND o.Active $$;
CREATE OR REPLACE FUNCTION Proc_OrganisationAddress_Insert(p_organisationid integer, p_addressid uuid, p_active boolean, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO OrganisationAddress(OrganisationId, AddressId, Active, CreatedBy) VALUES ($1, $2, $3, $4) RETURNING OrganisationAddressId $$;
CREATE OR REPLACE FUNCTION Proc_OrganisationAddress_Update(p_organisationid integer, p_addressid uuid, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE OrganisationAddress SET Active = $3, UpdatedBy = $4, DateLastUpdatedUtc = now() WHERE OrganisationId = $1 AND AddressId = $2 RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_BankAccount_Insert(p_organisationid integer, p_accounttypeid integer, p_bankid integer, p_accountname text, p_accountnumber text,
  p_branchname text, p_branchcode text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO BankAccount(OrganisationId, AccountTypeId, BankId, AccountName, AccountNumber, BranchName, BranchCode, CreatedBy)
  VALUES ($1, $2, $3, $4, $5, $6, $7, $8) ON CONFLICT DO NOTHING RETURNING BankAccountId) SELECT coalesce(max(BankAccountId), 0) FROM i $$;
CREATE OR REPLACE FUNCTION Proc_BankAccount_Update(p_bankaccountid integer, p_organisationid integer, p_accounttypeid integer, p_bankid integer, p_accountname text,
  p_accountnumber text, p_branchname text, p_branchcode text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE BankAccount SET OrganisationId = $2, AccountTypeId = $3, BankId = $4, AccountName = $5, AccountNumber = $6, BranchName = $7, BranchCode = $8,
  UpdatedBy = $9, DateLastUpdatedUtc = now()
  WHERE BankAccountId = $1 AND NOT EXISTS (SELECT 1 FROM BankAccount WHERE BankId = $4 AND AccountNumber = $6 AND BankAccountId <> $1) RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_BankAccount_UpdateStatus(p_bankaccountid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE BankAccount SET Active = $2, UpdatedBy = $3, DateLastUpdatedUtc = now() WHERE BankAccountId = $1 RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_BankAccount_GetByStatus(p_active boolean) RETURNS SETOF p3_bankaccount LANGUAGE sql AS $$
SELECT * FROM p3_bankaccount WHERE Active = $1 ORDER BY BankName, AccountName $$;
CREATE OR REPLACE FUNCTION Proc_BankAccount_GetByOrgId(p_organisationid integer, p_active boolean) RETURNS SETOF p3_bankaccount LANGUAGE sql AS $$
SELECT * FROM p3_bankaccount WHERE OrganisationId = $1 AND Active = $2 ORDER BY BankName, AccountName $$;
CREATE OR REPLACE FUNCTION Proc_BankAccount_GetById(p_bankaccountid integer) RETURNS SETOF p3_bankaccount LANGUAGE sql AS $$
SELECT * FROM p3_bankaccount WHERE BankAccountId = $1 $$;

-- Certificate, CertificateReprint (serial numbers are NNNNN/YYYY, numbered per year of issue); the lists hold approved or certified institutions
CREATE OR REPLACE FUNCTION Proc_InstitutionCertification_GetByInstitutionId(p_institutionid bigint) RETURNS SETOF p3_certificate LANGUAGE sql AS $$
SELECT * FROM p3_certificate WHERE InstitutionId = $1 $$;
CREATE OR REPLACE FUNCTION Proc_InstitutionCertification_GetAll() RETURNS SETOF p3_certificate LANGUAGE sql AS $$
SELECT * FROM p3_certificate WHERE Active AND (CertificateId > 0 OR InstitutionId IN (SELECT InstitutionId FROM InstitutionApproval)) ORDER BY InstitutionName $$;
CREATE OR REPLACE FUNCTION Proc_InstitutionCertification_GetAllByPractitionerId(p_practitionerid bigint) RETURNS SETOF p3_certificate LANGUAGE sql AS $$
SELECT * FROM p3_certificate WHERE InstitutionId IN (SELECT p3_prac_inst($1))
  AND (CertificateId > 0 OR InstitutionId IN (SELECT InstitutionId FROM InstitutionApproval)) ORDER BY InstitutionName $$;
CREATE OR REPLACE FUNCTION Proc_InstitutionCertificate_GetAllByInstitutionId(p_institutionid integer) RETURNS SETOF Certificate LANGUAGE sql AS $$
SELECT * FROM Certificate WHERE InstitutionId = $1 ORDER BY CertificateId DESC $$;
CREATE OR REPLACE FUNCTION Proc_Certificate_Insert(p_institutionid integer, p_conditions text, p_serialno text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO Certificate(InstitutionId, Conditions, SerialNo, CreatedBy) VALUES ($1, $2, $3, $4) RETURNING CertificateId $$;
CREATE OR REPLACE FUNCTION Proc_Certificate_MarkSurveyCompleted(p_certificateid integer) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Certificate SET SurveyStatus = 'Completed', HasCompletedSurvey = true, DateLastUpdatedUtc = now() WHERE CertificateId = $1 RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_Certificate_ResetSurveyPending(p_certificateid integer) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Certificate SET SurveyStatus = 'Pending', HasCompletedSurvey = false, DateLastUpdatedUtc = now() WHERE CertificateId = $1 RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_Institution_UpdateStatusOnCertPrinted(p_institutionid bigint, p_createdby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Institution SET StatusId = s.StatusId, RegistrationDate = coalesce(RegistrationDate, now()), UpdatedBy = $2, DateLastUpdatedUtc = now()
  FROM RegistrationStatus s WHERE InstitutionId = $1 AND lower(s.StatusName) = 'registered' RETURNING 1) SELECT count(*)::integer FROM u $$;
-- gives the institution's latest certificate the year's next serial number on every call, even when it has one (creating the certificate if none), returns that number
CREATE OR REPLACE FUNCTION Proc_Certificate_SerialNo_Gen(p_institutionid bigint, p_createdby text) RETURNS integer LANGUAGE plpgsql AS $$
DECLARE v_id integer; v_no integer;
BEGIN
  SELECT CertificateId INTO v_id FROM Certificate WHERE InstitutionId = p_institutionid ORDER BY CertificateId DESC LIMIT 1;
  IF v_id IS NULL THEN
    INSERT INTO Certificate(InstitutionId, CreatedBy) SELECT p_institutionid, p_createdby FROM Institution WHERE InstitutionId = p_institutionid RETURNING CertificateId INTO v_id;
  END IF;
  IF v_id IS NOT NULL THEN
    SELECT coalesce(max(split_part(CertSerialNumber, '/', 1)::integer), 0) + 1 INTO v_no FROM Certificate
      WHERE split_part(CertSerialNumber, '/', 2) = extract(year FROM now())::text;
    UPDATE Certificate SET CertSerialNumber = lpad(v_no::text, 5, '0') || '/' || extract(year FROM now()), SerialNo = lpad(v_no::text, 5, '0') || '/' || extract(year FROM now()),
      CertDateIssued = now(), PrintedBy = p_createdby, UpdatedBy = p_createdby, DateLastUpdatedUtc = now() WHERE CertificateId = v_id;
  END IF;
  RETURN v_no;
END $$;
CREATE OR REPLACE FUNCTION Proc_CertificateReprint_Queue() RETURNS TABLE(ReprintId integer, CertificateId bigint, InstitutionId integer, InstitutionName text,
  SerialNumber text, AuthorisedBy text, CertificateNumber integer, CertificateYear integer, DateAuthorisedUtc timestamp, DatePrintedUtc timestamp) LANGUAGE sql AS $$
SELECT r.ReprintId, r.CertificateId, c.InstitutionId, i.InstitutionName, c.CertSerialNumber, r.AuthorisedBy, split_part(c.CertSerialNumber, '/', 1)::integer,
  extract(year FROM c.CertDateIssued)::integer, r.DateAuthorisedUtc, r.DatePrintedUtc
FROM CertificateReprint r JOIN Certificate c ON c.CertificateId = r.CertificateId LEFT JOIN Institution i ON i.InstitutionId = c.InstitutionId
WHERE r.DatePrintedUtc IS NULL ORDER BY r.DateAuthorisedUtc $$;
CREATE OR REPLACE FUNCTION Proc_CertificateReprint_Insert(p_certificateid integer, p_authorisedby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO CertificateReprint(CertificateId, AuthorisedBy) SELECT CertificateId, $2 FROM Certificate WHERE CertificateId = $1 RETURNING ReprintId $$;
CREATE OR REPLACE FUNCTION Proc_CertificateReprint_Print(p_reprintid integer, p_printedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE CertificateReprint SET PrintedBy = $2, DatePrintedUtc = now() WHERE ReprintId = $1 RETURNING 1) SELECT count(*)::integer FROM u $$;

-- Upload (Document)
CREATE OR REPLACE FUNCTION Proc_Document_GetById(p_documentid integer) RETURNS SETOF p3_document LANGUAGE sql AS $$ SELECT * FROM p3_document WHERE DocumentId = $1 $$;
CREATE OR REPLACE FUNCTION Proc_Document_GetByInstitutionId(p_institutionid integer) RETURNS SETOF p3_document LANGUAGE sql AS $$
SELECT * FROM p3_document WHERE InstitutionId = $1 AND Active ORDER BY DateCreatedUtc DESC $$;
CREATE OR REPLACE FUNCTION Proc_Document_GetByApplicationId(p_applicationid integer) RETURNS SETOF p3_document LANGUAGE sql AS $$
SELECT * FROM p3_document WHERE ApplicationId = $1 AND Active ORDER BY DateCreatedUtc DESC $$;
CREATE OR REPLACE FUNCTION Proc_Document_Insert(p_institutionid integer, p_applicationid integer, p_documenttypeid integer, p_categoryid integer,
  p_documentfiletype text, p_documentfileextension text, p_documentname text, p_documentdescription text, p_data bytea, p_createdby text)
RETURNS integer LANGUAGE sql AS $$
INSERT INTO Document(InstitutionId, ApplicationId, DocumentTypeId, CategoryId, DocumentFileType, DocumentFileExtension, DocumentName, DocumentDescription, Data, CreatedBy)
VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10) RETURNING DocumentId $$;
CREATE OR REPLACE FUNCTION Proc_Document_Update(p_documentid integer, p_documenttypeid integer, p_categoryid integer, p_documentfiletype text,
  p_documentfileextension text, p_documentname text, p_documentdescription text, p_data bytea, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Document SET DocumentTypeId = $2, CategoryId = $3, DocumentFileType = coalesce($4, DocumentFileType),
  DocumentFileExtension = coalesce($5, DocumentFileExtension), DocumentName = coalesce($6, DocumentName), DocumentDescription = $7, Data = coalesce($8, Data),
  UpdatedBy = $9, DateLastUpdatedUtc = now() WHERE DocumentId = $1 RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_Document_UpdateStatus(p_documentid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Document SET Active = $2, UpdatedBy = $3, DateLastUpdatedUtc = now() WHERE DocumentId = $1 RETURNING 1) SELECT count(*)::integer FROM u $$;
-- every active document type is a requirement; submitted when the institution has an active document of that type (in the category, if one is given)
CREATE OR REPLACE FUNCTION Proc_GetInstitutionDocumentComplianceStatus(p_institutionid integer, p_workflowstage integer, p_documentcategory integer)
RETURNS TABLE(WorkflowStageId integer, StageName text, RequirementName text, IsMandatory integer, IsSubmitted integer, CompliancePriority text) LANGUAGE sql AS $$
SELECT coalesce(c.CategoryId, 0), coalesce(c.CategoryName, 'All documents'), t.DocumentTypeName, 1,
  CASE WHEN d.n > 0 THEN 1 ELSE 0 END, CASE WHEN d.n > 0 THEN 'Complete' ELSE 'High' END
FROM DocumentType t LEFT JOIN DocumentCategory c ON c.CategoryId = $3
  CROSS JOIN LATERAL (SELECT count(*) n FROM Document WHERE InstitutionId = $1 AND DocumentTypeId = t.DocumentTypeId AND Active AND ($3 = 0 OR CategoryId = $3)) d
WHERE t.Active ORDER BY t.DocumentTypeName $$;

-- ChangeRequest
CREATE OR REPLACE FUNCTION Proc_ChangeRequest_Insert(p_entitytype text, p_entityid bigint, p_changetype text, p_originaldata text, p_proposeddata text,
  p_changedescription text, p_submissiondate timestamp, p_submittedby text, p_status text, p_createdby text) RETURNS bigint LANGUAGE sql AS $$
INSERT INTO ChangeRequest(EntityType, EntityId, ChangeType, OriginalData, ProposedData, ChangeDescription, SubmissionDate, SubmittedBy, Status, CreatedBy)
VALUES ($1, $2, $3, $4, $5, $6, coalesce($7, now()), $8, $9, $10) RETURNING ChangeRequestId $$;
CREATE OR REPLACE FUNCTION Proc_ChangeRequest_Update(p_changerequestid bigint, p_entitytype text, p_entityid bigint, p_changetype text, p_originaldata text,
  p_proposeddata text, p_changedescription text, p_status text, p_reviewdate timestamp, p_reviewedby text, p_reviewcomments text, p_updatedby text)
RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE ChangeRequest SET EntityType = $2, EntityId = $3, ChangeType = $4, OriginalData = $5, ProposedData = $6, ChangeDescription = $7, Status = $8,
  ReviewDate = $9, ReviewedBy = $10, ReviewComments = $11, UpdatedBy = $12, UpdatedDate = now() WHERE ChangeRequestId = $1 RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_ChangeRequest_UpdateStatus(p_changerequestid bigint, p_status text, p_reviewdate timestamp, p_reviewedby text,
  p_reviewcomments text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE ChangeRequest SET Status = $2, ReviewDate = coalesce($3, now()), ReviewedBy = $4, ReviewComments = $5, UpdatedBy = $6, UpdatedDate = now()
  WHERE ChangeRequestId = $1 RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_ChangeRequest_GetById(p_changerequestid bigint) RETURNS SETOF ChangeRequest LANGUAGE sql AS $$
SELECT * FROM ChangeRequest WHERE ChangeRequestId = $1 $$;
CREATE OR REPLACE FUNCTION Proc_ChangeRequest_GetPending() RETURNS SETOF ChangeRequest LANGUAGE sql AS $$
SELECT * FROM ChangeRequest WHERE Status = 'Pending' ORDER BY SubmissionDate DESC $$;
CREATE OR REPLACE FUNCTION Proc_ChangeRequest_GetByEntity(p_entitytype text, p_entityid bigint) RETURNS SETOF ChangeRequest LANGUAGE sql AS $$
SELECT * FROM ChangeRequest WHERE EntityType = $1 AND EntityId = $2 ORDER BY SubmissionDate DESC $$;
CREATE OR REPLACE FUNCTION Proc_ChangeRequest_GetByStatus(p_status text) RETURNS SETOF ChangeRequest LANGUAGE sql AS $$
SELECT * FROM ChangeRequest WHERE Status = $1 ORDER BY SubmissionDate DESC $$;
CREATE OR REPLACE FUNCTION Proc_ChangeRequest_GetByStatusWithFilters(p_status text, p_search text, p_starttime timestamp, p_enddate timestamp)
RETURNS SETOF ChangeRequest LANGUAGE sql AS $$
SELECT * FROM ChangeRequest WHERE Status = $1 AND SubmissionDate BETWEEN $3 AND $4
  AND concat_ws(' ', EntityType, ChangeType, ChangeDescription, SubmittedBy, ProposedData) ILIKE '%' || coalesce($2, '') || '%' ORDER BY SubmissionDate DESC $$;

-- UserNotification, UserInfo
CREATE OR REPLACE FUNCTION Proc_UserNotification_Insert(p_subject text, p_message text, p_personid bigint) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO UserNotification(Subject, Message, PersonId) VALUES ($1, $2, $3) RETURNING 1) SELECT count(*)::integer FROM i $$;
CREATE OR REPLACE FUNCTION Proc_UserNotification_GetById(p_notificationid bigint) RETURNS SETOF p3_notification LANGUAGE sql AS $$
SELECT * FROM p3_notification WHERE NotificationId = $1 $$;
CREATE OR REPLACE FUNCTION Proc_UserNotification_GetByPersonId(p_personid bigint) RETURNS SETOF p3_notification LANGUAGE sql AS $$
SELECT * FROM p3_notification WHERE PersonId = $1 ORDER BY DateCreatedUtc DESC $$;
CREATE OR REPLACE FUNCTION Proc_UserNotification_GetByPersonIdPaged(PersonId bigint, PageNumber integer, PageSize integer, SearchTerm text, SortColumn text, SortOrder text)
RETURNS SETOF p3_notification_page LANGUAGE sql AS $$
SELECT (SELECT count(*) FROM UserNotification WHERE PersonId = $1)::integer, (count(*) OVER ())::integer, n.* FROM p3_notification n,
  LATERAL (SELECT CASE lower($5) WHEN 'subject' THEN n.Subject WHEN 'message' THEN n.Message ELSE to_char(n.DateCreatedUtc, 'YYYYMMDDHH24MISS') END k) o
WHERE n.PersonId = $1 AND concat_ws(' ', n.Subject, n.Message) ILIKE '%' || coalesce($4, '') || '%'
ORDER BY CASE WHEN lower($6) = 'asc' THEN o.k END, CASE WHEN lower($6) <> 'asc' THEN o.k END DESC, n.NotificationId
LIMIT CASE WHEN $3 > 0 THEN $3 END OFFSET greatest(($2 - 1) * $3, 0) $$;
CREATE OR REPLACE FUNCTION Proc_UserNotification_GetUnreadCountByPersonId(p_personid bigint) RETURNS TABLE(UnreadCount integer) LANGUAGE sql AS $$
SELECT count(*)::integer FROM UserNotification WHERE PersonId = $1 AND NOT IsRead $$;
CREATE OR REPLACE FUNCTION Proc_UserNotification_DeleteById(p_notificationid bigint) RETURNS integer LANGUAGE sql AS $$
WITH d AS (DELETE FROM UserNotification WHERE NotificationId = $1 RETURNING 1) SELECT count(*)::integer FROM d $$;
CREATE OR REPLACE FUNCTION Proc_SaveSentEmail(toEmail text, institutionName text, dateSent timestamp) RETURNS void LANGUAGE sql AS $$
INSERT INTO SentEmail(ToEmail, InstitutionName, DateSent) VALUES ($1, $2, $3) $$;

-- Survey
CREATE OR REPLACE FUNCTION Proc_SurveyResponses_GetAll() RETURNS SETOF SurveyResponse LANGUAGE sql AS $$ SELECT * FROM SurveyResponse ORDER BY ResponseDate DESC $$;
CREATE OR REPLACE FUNCTION Proc_SurveyResponse_GetById(p_id integer) RETURNS SETOF SurveyResponse LANGUAGE sql AS $$
SELECT * FROM SurveyResponse WHERE SurveyResponseId = $1 $$;
CREATE OR REPLACE FUNCTION Proc_SurveyResponse_GetByCertificateId(p_certificateid integer) RETURNS SETOF SurveyResponse LANGUAGE sql AS $$
SELECT * FROM SurveyResponse WHERE CertificateId = $1 ORDER BY SurveyResponseId DESC LIMIT 1 $$;
CREATE OR REPLACE FUNCTION Proc_CheckSurveyAvailability(p_certificateid integer) RETURNS TABLE(IsAvailable boolean) LANGUAGE sql AS $$
SELECT EXISTS (SELECT 1 FROM Certificate WHERE CertificateId = $1 AND NOT HasCompletedSurvey) $$;
CREATE OR REPLACE FUNCTION Proc_SurveyResponse_Create(p_certificateid integer, p_surveytype text, p_surveyquarter text, p_surveyyear integer,
  p_isregisteredwithtaltetra boolean, p_visitedofficesthisquarter boolean, p_officevisitexperience text, p_communicatedwithtaltetra boolean,
  p_communicationchannels text, p_communicationexperiencerating integer, p_servicespeedrating integer, p_servicequalityrating integer, p_courtesyrating integer,
  p_accessibilityrating integer, p_receivessufficientinformation boolean, p_informationexplanation text, p_licenseapplicationease integer,
  p_requirementsclear boolean, p_faceddelays boolean, p_delayexplanation text, p_hadinspectionthisquarter boolean, p_inspectionprofessional boolean,
  p_inspectionvaluable boolean, p_areasforimprovement text, p_suggestions text, p_willingforfuturesurveys boolean, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO SurveyResponse(CertificateId, SurveyType, SurveyQuarter, SurveyYear, IsRegisteredWithTALTETRA, VisitedOfficesThisQuarter, OfficeVisitExperience,
  CommunicatedWithTALTETRA, CommunicationChannels, CommunicationExperienceRating, ServiceSpeedRating, ServiceQualityRating, CourtesyRating, AccessibilityRating,
  ReceivesSufficientInformation, InformationExplanation, LicenseApplicationEase, RequirementsClear, FacedDelays, DelayExplanation, HadInspectionThisQuarter,
  InspectionProfessional, InspectionValuable, AreasForImprovement, Suggestions, WillingForFutureSurveys, CreatedBy)
VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16, $17, $18, $19, $20, $21, $22, $23, $24, $25, $26, $27) RETURNING SurveyResponseId $$;
CREATE OR REPLACE FUNCTION Proc_SurveyResponse_Update(p_surveyresponseid integer, p_surveytype text, p_surveyquarter text, p_surveyyear integer,
  p_isregisteredwithtaltetra boolean, p_visitedofficesthisquarter boolean, p_officevisitexperience text, p_communicatedwithtaltetra boolean,
  p_communicationchannels text, p_communicationexperiencerating integer, p_servicespeedrating integer, p_servicequalityrating integer, p_courtesyrating integer,
  p_accessibilityrating integer, p_receivessufficientinformation boolean, p_informationexplanation text, p_licenseapplicationease integer,
  p_requirementsclear boolean, p_faceddelays boolean, p_delayexplanation text, p_hadinspectionthisquarter boolean, p_inspectionprofessional boolean,
  p_inspectionvaluable boolean, p_areasforimprovement text, p_suggestions text, p_willingforfuturesurveys boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
UPDATE SurveyResponse SET SurveyType = $2, SurveyQuarter = $3, SurveyYear = $4, IsRegisteredWithTALTETRA = $5, VisitedOfficesThisQuarter = $6,
  OfficeVisitExperience = $7, CommunicatedWithTALTETRA = $8, CommunicationChannels = $9, CommunicationExperienceRating = $10, ServiceSpeedRating = $11,
  ServiceQualityRating = $12, CourtesyRating = $13, AccessibilityRating = $14, ReceivesSufficientInformation = $15, InformationExplanation = $16,
  LicenseApplicationEase = $17, RequirementsClear = $18, FacedDelays = $19, DelayExplanation = $20, HadInspectionThisQuarter = $21, InspectionProfessional = $22,
  InspectionValuable = $23, AreasForImprovement = $24, Suggestions = $25, WillingForFutureSurveys = $26, UpdatedBy = $27, UpdatedDate = now()
WHERE SurveyResponseId = $1 RETURNING SurveyResponseId $$;

-- Dashboard (a NULL person id means all institutions)
CREATE OR REPLACE FUNCTION Proc_Dashboard_GetPractAllTimeStats(p_practitionerid bigint) RETURNS TABLE(TotalInstitutions integer, TotalSubUnits integer,
  TotalOutstandingInvoices integer, TotalOutstandingInvoiceValue numeric, TotalPractitioners integer, TotalOutstandingRenewals integer) LANGUAGE sql AS $$
WITH i AS (SELECT InstitutionId FROM Institution WHERE Active AND ($1 IS NULL OR InstitutionId IN (SELECT p3_prac_inst($1)))),
  v AS (SELECT * FROM Invoice WHERE StatusId = 2 AND InstitutionId IN (SELECT InstitutionId FROM i))
SELECT (SELECT count(*) FROM i)::integer, (SELECT count(*) FROM InstitutionUnit WHERE Active AND InstitutionId IN (SELECT InstitutionId FROM i))::integer,
  (SELECT count(*) FROM v)::integer, (SELECT coalesce(sum(TotalIncludingVAT), 0) FROM v),
  (SELECT count(*) FROM Practitioner WHERE $1 IS NULL OR PractitionerId IN (SELECT PractitionerId FROM PractitionerInstitution WHERE InstitutionId IN (SELECT InstitutionId FROM i)))::integer,
  (SELECT count(*) FROM InstitutionRenewal WHERE InvoiceId IN (SELECT InvoiceId FROM v))::integer $$;
CREATE OR REPLACE FUNCTION Proc_Dashboard_GetAllTimeStats() RETURNS TABLE(TotalInstitutions integer, TotalSubUnits integer, TotalOutstandingInvoices integer,
  TotalOutstandingInvoiceValue numeric, TotalPractitioners integer, TotalOutstandingRenewals integer) LANGUAGE sql AS $$
SELECT * FROM Proc_Dashboard_GetPractAllTimeStats(NULL) $$;
CREATE OR REPLACE FUNCTION Proc_Dashboard_GetPractRegStatusStats(p_practitionerid bigint) RETURNS TABLE(ItemName text, Total integer) LANGUAGE sql AS $$
SELECT coalesce(s.StatusName, 'Unknown'), count(*)::integer FROM Institution i LEFT JOIN RegistrationStatus s ON s.StatusId = i.StatusId
WHERE i.Active AND ($1 IS NULL OR i.InstitutionId IN (SELECT p3_prac_inst($1))) GROUP BY 1 ORDER BY 1 $$;
CREATE OR REPLACE FUNCTION Proc_Dashboard_GetRegStatusStats() RETURNS TABLE(ItemName text, Total integer) LANGUAGE sql AS $$
SELECT * FROM Proc_Dashboard_GetPractRegStatusStats(NULL) $$;
CREATE OR REPLACE FUNCTION Proc_Dashboard_GetPractYearlyRegistrationStats(p_practitionerid bigint) RETURNS TABLE(ItemName text, Total integer) LANGUAGE sql AS $$
SELECT extract(year FROM RegistrationDate)::integer::text, count(*)::integer FROM Institution
WHERE Active AND RegistrationDate IS NOT NULL AND ($1 IS NULL OR InstitutionId IN (SELECT p3_prac_inst($1))) GROUP BY 1 ORDER BY 1 $$;
CREATE OR REPLACE FUNCTION Proc_Dashboard_GetYearlyRegistrationStats() RETURNS TABLE(ItemName text, Total integer) LANGUAGE sql AS $$
SELECT * FROM Proc_Dashboard_GetPractYearlyRegistrationStats(NULL) $$;
CREATE OR REPLACE FUNCTION Proc_Dashboard_GetMonthlyRegistrationStats() RETURNS TABLE(ItemName text, Total integer) LANGUAGE sql AS $$
SELECT to_char(m, 'Mon'), (SELECT count(*) FROM Institution WHERE Active AND date_trunc('month', RegistrationDate) = m)::integer
FROM generate_series(date_trunc('year', now()), date_trunc('year', now()) + interval '11 months', interval '1 month') m ORDER BY m $$;
CREATE OR REPLACE FUNCTION Proc_Dashboard_GetPractSubUnitsTypeStats(p_practitionerid bigint) RETURNS TABLE(ItemName text, Total integer) LANGUAGE sql AS $$
SELECT coalesce(t.UnitSubTypeName, 'Unknown'), count(*)::integer FROM InstitutionUnit u LEFT JOIN UnitSubType t ON t.UnitSubTypeId = u.UnitSubTypeId
WHERE u.Active AND ($1 IS NULL OR u.InstitutionId IN (SELECT p3_prac_inst($1))) GROUP BY 1 ORDER BY 1 $$;
CREATE OR REPLACE FUNCTION Proc_Dashboard_GetSubUnitsTypeStats() RETURNS TABLE(ItemName text, Total integer) LANGUAGE sql AS $$
SELECT * FROM Proc_Dashboard_GetPractSubUnitsTypeStats(NULL) $$;
CREATE OR REPLACE FUNCTION Proc_Dashboard_GetPractInstitutionTypeStats(p_practitionerid bigint) RETURNS TABLE(ItemName text, Total integer) LANGUAGE sql AS $$
SELECT coalesce(t.InstitutionTypeName, 'Unknown'), count(*)::integer FROM Institution i LEFT JOIN InstitutionType t ON t.InstitutionTypeId = i.InstitutionTypeId
WHERE i.Active AND ($1 IS NULL OR i.InstitutionId IN (SELECT p3_prac_inst($1))) GROUP BY 1 ORDER BY 1 $$;
CREATE OR REPLACE FUNCTION Proc_Dashboard_GetInstitutionTypeStats() RETURNS TABLE(ItemName text, Total integer) LANGUAGE sql AS $$
SELECT * FROM Proc_Dashboard_GetPractInstitutionTypeStats(NULL) $$;

-- Report (each returns one table for the Excel export)
CREATE OR REPLACE FUNCTION Proc_Report_Compliance_GetByStatusId(p_statusid integer) RETURNS TABLE("RegistrationNumber" text, "InstitutionName" text,
  "Council" text, "Status" text, "RegistrationDate" timestamp, "DocumentsUploaded" integer) LANGUAGE sql AS $$
SELECT i.RegistrationNumber, i.InstitutionName, n.CouncilName, s.StatusName, i.RegistrationDate,
  (SELECT count(*) FROM Document d WHERE d.InstitutionId = i.InstitutionId AND d.Active)::integer
FROM Institution i LEFT JOIN Council n ON n.CouncilId = i.CouncilId LEFT JOIN RegistrationStatus s ON s.StatusId = i.StatusId
WHERE i.Active AND i.StatusId = $1 ORDER BY i.InstitutionName $$;
CREATE OR REPLACE FUNCTION Proc_Report_Institution_GetByTypeId(p_institutiontypeid integer, p_year integer, p_provinceid integer, p_cityid integer, p_statusid integer)
RETURNS TABLE("RegistrationNumber" text, "InstitutionName" text, "InstitutionType" text, "Council" text, "Status" text, "RegistrationDate" timestamp,
  "City" text, "Province" text) LANGUAGE sql AS $$
SELECT i.RegistrationNumber, i.InstitutionName, t.InstitutionTypeName, n.CouncilName, s.StatusName, i.RegistrationDate, a.CityName, a.ProvinceName
FROM Institution i LEFT JOIN InstitutionType t ON t.InstitutionTypeId = i.InstitutionTypeId LEFT JOIN Council n ON n.CouncilId = i.CouncilId
  LEFT JOIN RegistrationStatus s ON s.StatusId = i.StatusId
  LEFT JOIN LATERAL (SELECT p.* FROM InstitutionAddress x JOIN p3_address p ON p.AddressId = x.AddressId WHERE x.InstitutionId = i.InstitutionId LIMIT 1) a ON true
WHERE i.Active AND ($1 IS NULL OR i.InstitutionTypeId = $1) AND ($2 IS NULL OR extract(year FROM i.RegistrationDate) = $2)
  AND ($3 IS NULL OR a.ProvinceId = $3) AND ($4 IS NULL OR a.CityId = $4) AND ($5 IS NULL OR i.StatusId = $5) ORDER BY i.InstitutionName $$;
CREATE OR REPLACE FUNCTION Proc_Report_Certificates_GetByYear(p_year integer) RETURNS TABLE("SerialNumber" text, "InstitutionName" text,
  "RegistrationNumber" text, "Council" text, "DateIssued" timestamp, "PrintedBy" text, "Conditions" text) LANGUAGE sql AS $$
SELECT c.CertSerialNumber, i.InstitutionName, i.RegistrationNumber, n.CouncilName, c.CertDateIssued, c.PrintedBy, c.Conditions
FROM Certificate c JOIN Institution i ON i.InstitutionId = c.InstitutionId LEFT JOIN Council n ON n.CouncilId = i.CouncilId
WHERE extract(year FROM c.CertDateIssued) = $1 ORDER BY c.CertSerialNumber $$;
CREATE OR REPLACE FUNCTION Proc_Report_Invoices_Get(p_invoicedatefrom timestamp, p_invoicedateto timestamp, p_categoryid integer, p_statusid integer)
RETURNS TABLE("InvoiceNumber" text, "InstitutionName" text, "RegistrationNumber" text, "Category" text, "Status" text, "DateIssued" timestamp,
  "DatePaid" timestamp, "Currency" text, "TotalIncludingVAT" numeric, "PaymentType" text, "TransactionReference" text) LANGUAGE sql AS $$
SELECT InvoiceNumber, InstitutionName, RegistrationNumber, CategoryName, StatusName, DateIssuedUtc, DatePaidUtc, CurrencyCode, TotalIncludingVAT, PaymentTypeName,
  TransactionReferenceNo FROM p3_invoice
WHERE ($1 IS NULL OR DateIssuedUtc >= $1) AND ($2 IS NULL OR DateIssuedUtc < $2 + interval '1 day') AND ($3 IS NULL OR CategoryId = $3)
  AND ($4 IS NULL OR StatusId = $4) ORDER BY DateIssuedUtc $$;
CREATE OR REPLACE FUNCTION Proc_SurveyResponses_Get(p_surveyyear integer, p_surveyquarter text, p_hadinspectionthisquarter boolean, p_institutiontypeid integer,
  p_pagenumber integer, p_pagesize integer) RETURNS TABLE("InstitutionName" text, "RegistrationNumber" text, "SurveyYear" integer, "SurveyQuarter" text,
  "ResponseDate" timestamp, "RegisteredWithTALTETRA" boolean, "CommunicationChannels" text, "CommunicationRating" integer, "ServiceSpeedRating" integer,
  "ServiceQualityRating" integer, "CourtesyRating" integer, "AccessibilityRating" integer, "LicenseApplicationEase" integer, "FacedDelays" boolean,
  "HadInspectionThisQuarter" boolean, "AreasForImprovement" text, "Suggestions" text) LANGUAGE sql AS $$
SELECT i.InstitutionName, i.RegistrationNumber, r.SurveyYear, r.SurveyQuarter, r.ResponseDate, r.IsRegisteredWithTALTETRA, r.CommunicationChannels,
  r.CommunicationExperienceRating, r.ServiceSpeedRating, r.ServiceQualityRating, r.CourtesyRating, r.AccessibilityRating, r.LicenseApplicationEase, r.FacedDelays,
  r.HadInspectionThisQuarter, r.AreasForImprovement, r.Suggestions
FROM SurveyResponse r LEFT JOIN Certificate c ON c.CertificateId = r.CertificateId LEFT JOIN Institution i ON i.InstitutionId = c.InstitutionId
WHERE ($1 IS NULL OR r.SurveyYear = $1) AND (coalesce($2, '') = '' OR r.SurveyQuarter = $2) AND ($3 IS NULL OR r.HadInspectionThisQuarter = $3)
  AND ($4 IS NULL OR i.InstitutionTypeId = $4)
ORDER BY r.ResponseDate DESC LIMIT CASE WHEN $6 > 0 THEN $6 END OFFSET greatest(($5 - 1) * $6, 0) $$;
CREATE OR REPLACE FUNCTION Proc_DocumentReport_Get(p_institutiontypeid integer, p_startdate timestamp, p_enddate timestamp, p_pagenumber integer, p_pagesize integer,
  p_sortcolumn text, p_sortdirection text) RETURNS TABLE("InstitutionName" text, "RegistrationNumber" text, "InstitutionType" text, "DocumentName" text,
  "DocumentType" text, "DocumentCategory" text, "FileExtension" text, "UploadedBy" text, "DocumentCreatedDate" timestamp) LANGUAGE sql AS $$
SELECT i.InstitutionName, i.RegistrationNumber, t.InstitutionTypeName, d.DocumentName, d.DocumentTypeName, d.CategoryName, d.DocumentFileExtension, d.CreatedBy,
  d.DateCreatedUtc
FROM p3_document d JOIN Institution i ON i.InstitutionId = d.InstitutionId LEFT JOIN InstitutionType t ON t.InstitutionTypeId = i.InstitutionTypeId,
  LATERAL (SELECT CASE lower($6) WHEN 'institutionname' THEN i.InstitutionName WHEN 'documentname' THEN d.DocumentName WHEN 'documenttype' THEN d.DocumentTypeName
    ELSE to_char(d.DateCreatedUtc, 'YYYYMMDDHH24MISS') END k) o
WHERE d.Active AND ($1 IS NULL OR i.InstitutionTypeId = $1) AND ($2 IS NULL OR d.DateCreatedUtc >= $2) AND ($3 IS NULL OR d.DateCreatedUtc < $3 + interval '1 day')
ORDER BY CASE WHEN lower($7) = 'asc' THEN o.k END, CASE WHEN lower($7) <> 'asc' THEN o.k END DESC
LIMIT CASE WHEN $5 > 0 THEN $5 END OFFSET greatest(($4 - 1) * $5, 0) $$;

-- MailTemplate (MailCommunication.MailTemplateBL); Insert/Update answer 0 when the name is taken
CREATE OR REPLACE FUNCTION Proc_MailTemplate_GetMaster(p_active boolean, p_ismaster boolean) RETURNS SETOF MailTemplate LANGUAGE sql AS $$
SELECT * FROM MailTemplate WHERE Active = $1 AND IsMaster = $2 ORDER BY MailName $$;
CREATE OR REPLACE FUNCTION Proc_MailTemplate_GetByStatus(p_active boolean) RETURNS SETOF MailTemplate LANGUAGE sql AS $$
SELECT * FROM MailTemplate WHERE Active = $1 ORDER BY MailId $$;
CREATE OR REPLACE FUNCTION Proc_MailTemplate_GetById(p_mailid integer) RETURNS SETOF MailTemplate LANGUAGE sql AS $$ SELECT * FROM MailTemplate WHERE MailId = $1 $$;
CREATE OR REPLACE FUNCTION Proc_MailTemplate_Insert(p_templateid integer, p_mailname text, p_subject text, p_body text, p_ismaster boolean, p_createdby text)
RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO MailTemplate(TemplateId, MailName, Subject, Body, IsMaster, CreatedBy) VALUES ($1, $2, $3, $4, $5, $6) ON CONFLICT DO NOTHING RETURNING MailId)
SELECT coalesce(max(MailId), 0) FROM i $$;
CREATE OR REPLACE FUNCTION Proc_MailTemplate_Update(p_mailid integer, p_templateid integer, p_mailname text, p_subject text, p_body text, p_ismaster boolean,
  p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE MailTemplate SET TemplateId = $2, MailName = $3, Subject = $4, Body = $5, IsMaster = $6, UpdatedBy = $7, UpdatedDate = now()
  WHERE MailId = $1 AND NOT EXISTS (SELECT 1 FROM MailTemplate WHERE MailName = $3 AND MailId <> $1) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE OR REPLACE FUNCTION Proc_MailTemplate_UpdateStatus(p_mailid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE MailTemplate SET Active = $2, UpdatedBy = $3, UpdatedDate = now() WHERE MailId = $1 RETURNING 1) SELECT count(*)::integer FROM u $$;
