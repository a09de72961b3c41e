-- Part 1 stored procedures as PostgreSQL functions: people, logins, roles, menus, reference data, audit log.
-- Readers return the table (or view) rows, whose columns are the names the BL mappers read.
-- Inserts return the new id, or NULL (read as 0: "already exists"); updates return the rows changed (0 also when the name is taken).
SET check_function_bodies = off;

-- The person's e-mail is the primary active ContactEmail linked through PersonEmail (part 2 tables); the user name stands in when there is none.
CREATE VIEW PersonLoginView AS
SELECT p.PersonId, coalesce(p.FirstName, '') AS FirstName, p.MiddleName, coalesce(p.LastName, '') AS LastName, p.AvatarImage,
  e.EmailTypeId, coalesce(e.EmailAddress, l.UserName) AS EmailAddress, l.UserName, l.Password, l.PasswordSalt,
  l.RoleId, r.RoleName, r.ReadWrite, l.StatusId, s.StatusName, s.AllowLogin
FROM Person p JOIN PersonLogin l ON l.PersonId = p.PersonId JOIN Role r ON r.RoleId = l.RoleId JOIN LoginStatus s ON s.StatusId = l.StatusId
LEFT JOIN LATERAL (SELECT c.EmailTypeId, c.EmailAddress FROM PersonEmail pe JOIN ContactEmail c ON c.EmailId = pe.EmailId
  WHERE pe.PersonId = p.PersonId AND c.Active ORDER BY c.IsPrimary DESC, c.DateCreatedUtc LIMIT 1) e ON true;
-- One row per role and active menu; RoleMenuId is NULL where the role has no access.
CREATE VIEW RoleMenuView AS
SELECT m.*, r.RoleId, rm.RoleMenuId FROM ApplicationMenu m CROSS JOIN Role r
LEFT JOIN RoleMenu rm ON rm.MenuId = m.MenuId AND rm.RoleId = r.RoleId WHERE m.Active;
CREATE VIEW ProvinceView AS
SELECT p.*, c.CountryName, c.CountryAlias, c.CountryCode, c.TelephoneDialCode FROM Province p JOIN Country c ON c.CountryId = p.CountryId;
CREATE VIEW CityView AS
SELECT ci.*, c.CountryName, c.CountryAlias, c.CountryCode, c.TelephoneDialCode, p.ProvinceName, p.ProvinceCode
FROM City ci JOIN Country c ON c.CountryId = ci.CountryId LEFT JOIN Province p ON p.ProvinceId = ci.ProvinceId;
CREATE VIEW CurrencyView AS SELECT cu.*, c.CountryCode FROM Currency cu LEFT JOIN Country c ON c.CountryId = cu.CountryId;
CREATE VIEW FeeView AS
SELECT f.*, concat_ws(' | ', fc.CategoryName, ic.InstitutionClassName, st.InstitutionSubTypeName, u.UnitSubTypeName, cu.CurrencyCode || ' ' || f.Amount) AS DisplayText
FROM Fee f LEFT JOIN FeeCategory fc ON fc.CategoryId = f.CategoryId LEFT JOIN Currency cu ON cu.CurrencyId = f.CurrencyId
LEFT JOIN InstitutionClass ic ON ic.InstitutionClassId = f.InstitutionClassId LEFT JOIN InstitutionSubType st ON st.InstitutionSubTypeId = f.InstitutionSubTypeId
LEFT JOIN UnitSubType u ON u.UnitSubTypeId = f.UnitSubTypeId;

-- Person (PersonDAL)
CREATE FUNCTION Proc_Person_GetUsers() RETURNS SETOF PersonLoginView LANGUAGE sql AS $$ SELECT * FROM PersonLoginView ORDER BY FirstName, LastName $$;
CREATE FUNCTION Proc_Person_Get() RETURNS SETOF PersonLoginView LANGUAGE sql AS $$ SELECT * FROM PersonLoginView ORDER BY FirstName, LastName $$;
CREATE FUNCTION Proc_Person_GetById(p_personid bigint) RETURNS SETOF PersonLoginView LANGUAGE sql AS $$ SELECT * FROM PersonLoginView WHERE PersonId = p_personid $$;
-- No entity stores an identity number, so nothing matches.
CREATE FUNCTION Proc_Person_GetByIdentityNumber(p_identitynumber text) RETURNS SETOF PersonLoginView LANGUAGE sql AS $$ SELECT * FROM PersonLoginView WHERE false $$;
CREATE FUNCTION Proc_Person_Insert(p_firstname text, p_middlename text, p_lastname text, p_dateofbirth timestamp, p_genderid integer, p_raceid integer,
  p_titleid integer, p_emailtypeid integer, p_roleid integer, p_statusid integer, p_emailaddress text, p_username text, p_password text,
  p_passwordsalt text, p_createdby text) RETURNS bigint LANGUAGE sql AS $$
WITH p AS (INSERT INTO Person (FirstName, MiddleName, LastName, DateOfBirth, GenderId, RaceId, TitleId, CreatedBy)
    SELECT p_firstname, p_middlename, p_lastname, p_dateofbirth, p_genderid, p_raceid, p_titleid, p_createdby
    WHERE NOT EXISTS (SELECT 1 FROM PersonLogin WHERE lower(UserName) = lower(p_username)) RETURNING PersonId),
  l AS (INSERT INTO PersonLogin (PersonId, RoleId, StatusId, UserName, Password, PasswordSalt, CreatedBy)
    SELECT PersonId, p_roleid, p_statusid, p_username, p_password, p_passwordsalt, p_createdby FROM p),
  e AS (INSERT INTO ContactEmail (EmailTypeId, EmailAddress, IsPrimary, CreatedBy)
    SELECT p_emailtypeid, p_emailaddress, true, p_createdby FROM p WHERE p_emailaddress IS NOT NULL RETURNING EmailId),
  pe AS (INSERT INTO PersonEmail (PersonId, EmailId) SELECT p.PersonId, e.EmailId FROM p, e)
SELECT PersonId FROM p $$;
CREATE FUNCTION Proc_Person_Update(p_personid bigint, p_firstname text, p_middlename text, p_lastname text, p_roleid integer, p_statusid integer,
  p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Person SET FirstName = p_firstname, MiddleName = p_middlename, LastName = p_lastname, UpdatedBy = p_updatedby,
    DateLastUpdatedUtc = now() WHERE PersonId = p_personid RETURNING PersonId),
  l AS (UPDATE PersonLogin SET RoleId = p_roleid, StatusId = p_statusid, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now()
    WHERE PersonId IN (SELECT PersonId FROM u))
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Person_UpdateAvatar(p_personid bigint, p_avatarimage text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Person SET AvatarImage = p_avatarimage, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE PersonId = p_personid RETURNING 1)
SELECT count(*)::integer FROM u $$;

-- PersonLogin (PersonLoginDAL); a login whose status does not allow login is not found.
CREATE FUNCTION Proc_PersonLogin_GetByUsername(p_username text) RETURNS SETOF PersonLoginView LANGUAGE sql AS $$
SELECT * FROM PersonLoginView WHERE lower(UserName) = lower(p_username) AND AllowLogin $$;
CREATE FUNCTION Proc_PersonLogin_UpdatePassword(p_personid bigint, p_password text, p_passwordsalt text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE PersonLogin SET Password = p_password, PasswordSalt = p_passwordsalt, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now()
  WHERE PersonId = p_personid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Person_UpdateStatus(p_personid bigint, p_statusid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE PersonLogin SET StatusId = p_statusid, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE PersonId = p_personid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_PersonLogin_UpdateUsername(p_personid bigint, p_newusername text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE PersonLogin SET UserName = p_newusername, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE PersonId = p_personid
  AND NOT EXISTS (SELECT 1 FROM PersonLogin WHERE lower(UserName) = lower(p_newusername) AND PersonId <> p_personid) RETURNING 1)
SELECT count(*)::integer FROM u $$;

-- LoginStatus, Role, RoleMenu
CREATE FUNCTION Proc_LoginStatus_GetByStatus(p_active boolean) RETURNS SETOF LoginStatus LANGUAGE sql AS $$ SELECT * FROM LoginStatus WHERE Active = p_active ORDER BY StatusId $$;
CREATE FUNCTION Proc_Role_GetRoles() RETURNS SETOF Role LANGUAGE sql AS $$ SELECT * FROM Role ORDER BY RoleId $$;
CREATE FUNCTION Proc_Role_GetById(p_roleid integer) RETURNS SETOF Role LANGUAGE sql AS $$ SELECT * FROM Role WHERE RoleId = p_roleid $$;
CREATE FUNCTION Proc_Role_GetByStatus(p_active boolean) RETURNS SETOF Role LANGUAGE sql AS $$ SELECT * FROM Role WHERE Active = p_active ORDER BY RoleName $$;
CREATE FUNCTION Proc_Role_Insert(p_rolename text, p_roledescription text, p_readwrite boolean, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO Role (RoleName, RoleDescription, ReadWrite, CreatedBy) VALUES (p_rolename, p_roledescription, p_readwrite, p_createdby) ON CONFLICT DO NOTHING RETURNING RoleId $$;
CREATE FUNCTION Proc_Role_Update(p_roleid integer, p_rolename text, p_roledescription text, p_readwrite boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Role SET RoleName = p_rolename, RoleDescription = p_roledescription, ReadWrite = p_readwrite, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now()
  WHERE RoleId = p_roleid AND NOT EXISTS (SELECT 1 FROM Role WHERE RoleName = p_rolename AND RoleId <> p_roleid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Role_UpdateStatus(p_roleid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Role SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE RoleId = p_roleid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_RoleMenu_GetByRoleId(p_roleid integer) RETURNS SETOF RoleMenuView LANGUAGE sql AS $$
SELECT * FROM RoleMenuView WHERE RoleId = p_roleid AND RoleMenuId IS NOT NULL ORDER BY ParentId NULLS FIRST, Position $$;
CREATE FUNCTION Proc_RoleMenu_GetRoleSecurityMatrix(p_roleid integer) RETURNS SETOF RoleMenuView LANGUAGE sql AS $$
SELECT * FROM RoleMenuView WHERE RoleId = p_roleid ORDER BY ParentId NULLS FIRST, Position $$;
CREATE FUNCTION Proc_RoleMenu_Delete(p_rolemenuid uuid) RETURNS integer LANGUAGE sql AS $$
WITH d AS (DELETE FROM RoleMenu WHERE RoleMenuId = p_rolemenuid RETURNING 1) SELECT count(*)::integer FROM d $$;
CREATE FUNCTION Proc_RoleMenu_Insert(p_roleid integer, p_menuid integer, p_createdby text) RETURNS integer LANGUAGE sql AS $$
WITH i AS (INSERT INTO RoleMenu (RoleId, MenuId, CreatedBy) VALUES (p_roleid, p_menuid, p_createdby) ON CONFLICT DO NOTHING RETURNING 1) SELECT count(*)::integer FROM i $$;
-- dataXml is <Data><Rec><MenuId>n</MenuId></Rec>...</Data> (RoleController.GetXML): the role's access becomes exactly these menus; returns their count.
CREATE FUNCTION Proc_RoleMenu_InsertBulk(p_roleid integer, p_dataxml text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
WITH ids AS (SELECT x::text::integer AS MenuId FROM unnest(xpath('/Data/Rec/MenuId/text()', p_dataxml::xml)) x),
  d AS (DELETE FROM RoleMenu WHERE RoleId = p_roleid AND MenuId NOT IN (SELECT MenuId FROM ids)),
  i AS (INSERT INTO RoleMenu (RoleId, MenuId, CreatedBy) SELECT p_roleid, MenuId, p_createdby FROM ids ON CONFLICT DO NOTHING)
SELECT count(*)::integer FROM ids $$;

-- Country, Province, City, Council, Currency
CREATE FUNCTION Proc_Country_GetById(p_countryid integer) RETURNS SETOF Country LANGUAGE sql AS $$ SELECT * FROM Country WHERE CountryId = p_countryid $$;
CREATE FUNCTION Proc_Country_GetByStatus(p_active boolean) RETURNS SETOF Country LANGUAGE sql AS $$ SELECT * FROM Country WHERE Active = p_active ORDER BY CountryName $$;
CREATE FUNCTION Proc_Country_Insert(p_countryname text, p_countryalias text, p_countrycode text, p_telephonedialcode text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO Country (CountryName, CountryAlias, CountryCode, TelephoneDialCode, CreatedBy)
VALUES (p_countryname, p_countryalias, p_countrycode, p_telephonedialcode, p_createdby) ON CONFLICT DO NOTHING RETURNING CountryId $$;
CREATE FUNCTION Proc_Country_Update(p_countryid integer, p_countryname text, p_countryalias text, p_countrycode text, p_telephonedialcode text,
  p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Country SET CountryName = p_countryname, CountryAlias = p_countryalias, CountryCode = p_countrycode, TelephoneDialCode = p_telephonedialcode,
  UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE CountryId = p_countryid
  AND NOT EXISTS (SELECT 1 FROM Country WHERE CountryName = p_countryname AND CountryId <> p_countryid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Country_UpdateStatus(p_countryid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Country SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE CountryId = p_countryid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Province_GetById(p_provinceid integer) RETURNS SETOF ProvinceView LANGUAGE sql AS $$ SELECT * FROM ProvinceView WHERE ProvinceId = p_provinceid $$;
CREATE FUNCTION Proc_Province_GetByStatus(p_active boolean) RETURNS SETOF ProvinceView LANGUAGE sql AS $$ SELECT * FROM ProvinceView WHERE Active = p_active ORDER BY ProvinceName $$;
CREATE FUNCTION Proc_Province_GetByCountryId(p_countryid integer, p_active boolean) RETURNS SETOF ProvinceView LANGUAGE sql AS $$
SELECT * FROM ProvinceView WHERE CountryId = p_countryid AND Active = p_active ORDER BY ProvinceName $$;
CREATE FUNCTION Proc_Province_Insert(p_countryid integer, p_provincename text, p_provincecode text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO Province (CountryId, ProvinceName, ProvinceCode, CreatedBy) VALUES (p_countryid, p_provincename, p_provincecode, p_createdby) ON CONFLICT DO NOTHING RETURNING ProvinceId $$;
CREATE FUNCTION Proc_Province_Update(p_provinceid integer, p_countryid integer, p_provincename text, p_provincecode text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Province SET CountryId = p_countryid, ProvinceName = p_provincename, ProvinceCode = p_provincecode, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now()
  WHERE ProvinceId = p_provinceid AND NOT EXISTS (SELECT 1 FROM Province WHERE CountryId = p_countryid AND ProvinceName = p_provincename AND ProvinceId <> p_provinceid)
  RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Province_UpdateStatus(p_provinceid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Province SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE ProvinceId = p_provinceid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_City_GetById(p_cityid integer) RETURNS SETOF CityView LANGUAGE sql AS $$ SELECT * FROM CityView WHERE CityId = p_cityid $$;
CREATE FUNCTION Proc_City_GetByStatus(p_active boolean) RETURNS SETOF CityView LANGUAGE sql AS $$ SELECT * FROM CityView WHERE Active = p_active ORDER BY CityName $$;
CREATE FUNCTION Proc_City_GetByCountryId(p_countryid integer, p_active boolean) RETURNS SETOF CityView LANGUAGE sql AS $$
SELECT * FROM CityView WHERE CountryId = p_countryid AND Active = p_active ORDER BY CityName $$;
CREATE FUNCTION Proc_City_GetByProvinceId(p_provinceid integer, p_active boolean) RETURNS SETOF CityView LANGUAGE sql AS $$
SELECT * FROM CityView WHERE ProvinceId = p_provinceid AND Active = p_active ORDER BY CityName $$;
CREATE FUNCTION Proc_City_Insert(p_countryid integer, p_provinceid integer, p_cityname text, p_citycode text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO City (CountryId, ProvinceId, CityName, CityCode, CreatedBy) VALUES (p_countryid, p_provinceid, p_cityname, p_citycode, p_createdby) ON CONFLICT DO NOTHING RETURNING CityId $$;
CREATE FUNCTION Proc_City_Update(p_cityid integer, p_countryid integer, p_provinceid integer, p_cityname text, p_citycode text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE City SET CountryId = p_countryid, ProvinceId = p_provinceid, CityName = p_cityname, CityCode = p_citycode, UpdatedBy = p_updatedby,
  DateLastUpdatedUtc = now() WHERE CityId = p_cityid
  AND NOT EXISTS (SELECT 1 FROM City WHERE CountryId = p_countryid AND CityName = p_cityname AND CityId <> p_cityid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_City_UpdateStatus(p_cityid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE City SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE CityId = p_cityid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Council_GetById(p_councilid integer) RETURNS SETOF Council LANGUAGE sql AS $$ SELECT * FROM Council WHERE CouncilId = p_councilid $$;
CREATE FUNCTION Proc_Council_GetByStatus(p_active boolean) RETURNS SETOF Council LANGUAGE sql AS $$ SELECT * FROM Council WHERE Active = p_active ORDER BY CouncilName $$;
CREATE FUNCTION Proc_Council_Insert(p_councilname text, p_councilcode text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO Council (CouncilName, CouncilCode, CreatedBy) VALUES (p_councilname, p_councilcode, p_createdby) ON CONFLICT DO NOTHING RETURNING CouncilId $$;
CREATE FUNCTION Proc_Council_Update(p_councilid integer, p_councilname text, p_councilcode text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Council SET CouncilName = p_councilname, CouncilCode = p_councilcode, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE CouncilId = p_councilid
  AND NOT EXISTS (SELECT 1 FROM Council WHERE CouncilName = p_councilname AND CouncilId <> p_councilid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Council_UpdateStatus(p_councilid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Council SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE CouncilId = p_councilid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Currency_GetByStatus(p_active boolean) RETURNS SETOF CurrencyView LANGUAGE sql AS $$ SELECT * FROM CurrencyView WHERE Active = p_active ORDER BY CurrencyId $$;

-- Read-only lookups
CREATE FUNCTION Proc_Gender_GetByStatus(p_active boolean) RETURNS SETOF Gender LANGUAGE sql AS $$ SELECT * FROM Gender WHERE Active = p_active ORDER BY GenderId $$;
CREATE FUNCTION Proc_IdentityType_GetByStatus(p_active boolean) RETURNS SETOF IdentityType LANGUAGE sql AS $$ SELECT * FROM IdentityType WHERE Active = p_active ORDER BY IdentityTypeId $$;
CREATE FUNCTION Proc_EmailType_GetByStatus(p_active boolean) RETURNS SETOF EmailType LANGUAGE sql AS $$ SELECT * FROM EmailType WHERE Active = p_active ORDER BY EmailTypeId $$;
CREATE FUNCTION Proc_PhoneType_GetByStatus(p_active boolean) RETURNS SETOF PhoneType LANGUAGE sql AS $$ SELECT * FROM PhoneType WHERE Active = p_active ORDER BY PhoneTypeId $$;
CREATE FUNCTION Proc_AddressType_GetByStatus(p_active boolean) RETURNS SETOF AddressType LANGUAGE sql AS $$ SELECT * FROM AddressType WHERE Active = p_active ORDER BY AddressTypeId $$;
CREATE FUNCTION Proc_CommentType_GetByStatus(p_active boolean) RETURNS SETOF CommentType LANGUAGE sql AS $$ SELECT * FROM CommentType WHERE Active = p_active ORDER BY CommentTypeId $$;
CREATE FUNCTION Proc_InvoiceStatus_GetByStatus(p_active boolean) RETURNS SETOF InvoiceStatus LANGUAGE sql AS $$ SELECT * FROM InvoiceStatus WHERE Active = p_active ORDER BY StatusId $$;
CREATE FUNCTION Proc_Bank_GetByStatus(p_active boolean) RETURNS SETOF Bank LANGUAGE sql AS $$ SELECT * FROM Bank WHERE Active = p_active ORDER BY BankName $$;
CREATE FUNCTION Proc_BankAccountType_GetByStatus(p_active boolean) RETURNS SETOF BankAccountType LANGUAGE sql AS $$
SELECT * FROM BankAccountType WHERE Active = p_active ORDER BY AccountTypeName $$;

-- PaymentType
CREATE FUNCTION Proc_PaymentType_GetByStatus(p_active boolean) RETURNS SETOF PaymentType LANGUAGE sql AS $$ SELECT * FROM PaymentType WHERE Active = p_active ORDER BY PaymentTypeId $$;
CREATE FUNCTION Proc_PaymentType_GetById(p_paymenttypeid integer) RETURNS SETOF PaymentType LANGUAGE sql AS $$ SELECT * FROM PaymentType WHERE PaymentTypeId = p_paymenttypeid $$;
CREATE FUNCTION Proc_PaymentType_Insert(p_paymenttypename text, p_paymenttypecode text, p_paymenttypedescription text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO PaymentType (PaymentTypeName, PaymentTypeCode, PaymentTypeDescription, CreatedBy)
VALUES (p_paymenttypename, p_paymenttypecode, p_paymenttypedescription, p_createdby) ON CONFLICT DO NOTHING RETURNING PaymentTypeId $$;
CREATE FUNCTION Proc_PaymentType_Update(p_paymenttypeid integer, p_paymenttypename text, p_paymenttypecode text, p_paymenttypedescription text,
  p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE PaymentType SET PaymentTypeName = p_paymenttypename, PaymentTypeCode = p_paymenttypecode, PaymentTypeDescription = p_paymenttypedescription,
  UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE PaymentTypeId = p_paymenttypeid
  AND NOT EXISTS (SELECT 1 FROM PaymentType WHERE PaymentTypeName = p_paymenttypename AND PaymentTypeId <> p_paymenttypeid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_PaymentType_UpdateStatus(p_paymenttypeid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE PaymentType SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE PaymentTypeId = p_paymenttypeid RETURNING 1)
SELECT count(*)::integer FROM u $$;

-- DesignationType (Insert is sent UpdatedBy as its creator), ApplicationNature
CREATE FUNCTION Proc_DesignationType_GetById(p_designationtypeid integer) RETURNS SETOF DesignationType LANGUAGE sql AS $$
SELECT * FROM DesignationType WHERE DesignationTypeId = p_designationtypeid $$;
CREATE FUNCTION Proc_DesignationType_GetByStatus(p_active boolean) RETURNS SETOF DesignationType LANGUAGE sql AS $$
SELECT * FROM DesignationType WHERE Active = p_active ORDER BY DesignationTypeName $$;
CREATE FUNCTION Proc_DesignationType_Insert(p_designationtypename text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO DesignationType (DesignationTypeName, CreatedBy) VALUES (p_designationtypename, p_createdby) ON CONFLICT DO NOTHING RETURNING DesignationTypeId $$;
CREATE FUNCTION Proc_DesignationType_Update(p_designationtypeid integer, p_designationtypename text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE DesignationType SET DesignationTypeName = p_designationtypename, UpdatedBy = p_updatedby WHERE DesignationTypeId = p_designationtypeid
  AND NOT EXISTS (SELECT 1 FROM DesignationType WHERE DesignationTypeName = p_designationtypename AND DesignationTypeId <> p_designationtypeid) RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_DesignationType_UpdateStatus(p_designationtypeid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE DesignationType SET Active = p_active, UpdatedBy = p_updatedby WHERE DesignationTypeId = p_designationtypeid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_ApplicationNature_GetById(p_natureid integer) RETURNS SETOF ApplicationNature LANGUAGE sql AS $$
SELECT * FROM ApplicationNature WHERE ApplicationNatureId = p_natureid $$;
CREATE FUNCTION Proc_ApplicationNature_GetByStatus(p_active boolean) RETURNS SETOF ApplicationNature LANGUAGE sql AS $$
SELECT * FROM ApplicationNature WHERE Active = p_active ORDER BY NatureOfApplication $$;
CREATE FUNCTION Proc_ApplicationNature_Insert(p_natureofapplication text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO ApplicationNature (NatureOfApplication, CreatedBy) VALUES (p_natureofapplication, p_createdby) ON CONFLICT DO NOTHING RETURNING ApplicationNatureId $$;
CREATE FUNCTION Proc_ApplicationNature_Update(p_applicationnatureid integer, p_natureofapplication text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE ApplicationNature SET NatureOfApplication = p_natureofapplication, UpdatedBy = p_updatedby WHERE ApplicationNatureId = p_applicationnatureid
  AND NOT EXISTS (SELECT 1 FROM ApplicationNature WHERE NatureOfApplication = p_natureofapplication AND ApplicationNatureId <> p_applicationnatureid) RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_ApplicationNature_UpdateStatus(p_applicationnatureid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE ApplicationNature SET Active = p_active, UpdatedBy = p_updatedby WHERE ApplicationNatureId = p_applicationnatureid RETURNING 1)
SELECT count(*)::integer FROM u $$;

-- AuditLog: Data is read back as OldData.
CREATE FUNCTION Proc_Audit_GetByTableNameAndPrimaryKeyValues(p_tablename text, p_primarykeyvalues text)
RETURNS TABLE (AuditLogId integer, TableName text, PrimaryKeyValues text, Operation text, OldData text, "timestamp" timestamp, Username text) LANGUAGE sql AS $$
SELECT AuditLogId, coalesce(TableName, ''), coalesce(PrimaryKeyValues, ''), coalesce(Operation, ''), Data, Timestamp, coalesce(Username, '')
FROM AuditLog WHERE TableName = p_tablename AND PrimaryKeyValues = p_primarykeyvalues ORDER BY AuditLogId DESC $$;
CREATE FUNCTION Proc_Audit_Insert(p_tablename text, p_primarykeyvalues text, p_data text, p_operation text, p_username text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO AuditLog (TableName, PrimaryKeyValues, Data, Operation, Username) VALUES (p_tablename, p_primarykeyvalues, p_data, p_operation, p_username)
RETURNING AuditLogId $$;

-- Name-only lookups with the standard set: GetById, GetByStatus, Insert(name, CreatedBy), Update(id, name, UpdatedBy), UpdateStatus(id, Active, UpdatedBy)
CREATE FUNCTION Proc_Profession_GetById(p_professionid integer) RETURNS SETOF Profession LANGUAGE sql AS $$ SELECT * FROM Profession WHERE ProfessionId = p_professionid $$;
CREATE FUNCTION Proc_Profession_GetByStatus(p_active boolean) RETURNS SETOF Profession LANGUAGE sql AS $$ SELECT * FROM Profession WHERE Active = p_active ORDER BY ProfessionName $$;
CREATE FUNCTION Proc_Profession_Insert(p_professionname text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO Profession (ProfessionName, CreatedBy) VALUES (p_professionname, p_createdby) ON CONFLICT DO NOTHING RETURNING ProfessionId $$;
CREATE FUNCTION Proc_Profession_Update(p_professionid integer, p_professionname text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Profession SET ProfessionName = p_professionname, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE ProfessionId = p_professionid
  AND NOT EXISTS (SELECT 1 FROM Profession WHERE ProfessionName = p_professionname AND ProfessionId <> p_professionid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Profession_UpdateStatus(p_professionid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Profession SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE ProfessionId = p_professionid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_InstitutionType_GetById(p_institutiontypeid integer) RETURNS SETOF InstitutionType LANGUAGE sql AS $$ SELECT * FROM InstitutionType WHERE InstitutionTypeId = p_institutiontypeid $$;
CREATE FUNCTION Proc_InstitutionType_GetByStatus(p_active boolean) RETURNS SETOF InstitutionType LANGUAGE sql AS $$ SELECT * FROM InstitutionType WHERE Active = p_active ORDER BY InstitutionTypeName $$;
CREATE FUNCTION Proc_InstitutionType_Insert(p_institutiontypename text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO InstitutionType (InstitutionTypeName, CreatedBy) VALUES (p_institutiontypename, p_createdby) ON CONFLICT DO NOTHING RETURNING InstitutionTypeId $$;
CREATE FUNCTION Proc_InstitutionType_Update(p_institutiontypeid integer, p_institutiontypename text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE InstitutionType SET InstitutionTypeName = p_institutiontypename, UpdatedBy = p_updatedby WHERE InstitutionTypeId = p_institutiontypeid
  AND NOT EXISTS (SELECT 1 FROM InstitutionType WHERE InstitutionTypeName = p_institutiontypename AND InstitutionTypeId <> p_institutiontypeid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_InstitutionType_UpdateStatus(p_institutiontypeid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE InstitutionType SET Active = p_active, UpdatedBy = p_updatedby WHERE InstitutionTypeId = p_institutiontypeid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_InstitutionSubType_GetById(p_institutionsubtypeid integer) RETURNS SETOF InstitutionSubType LANGUAGE sql AS $$ SELECT * FROM InstitutionSubType WHERE InstitutionSubTypeId = p_institutionsubtypeid $$;
CREATE FUNCTION Proc_InstitutionSubType_GetByStatus(p_active boolean) RETURNS SETOF InstitutionSubType LANGUAGE sql AS $$ SELECT * FROM InstitutionSubType WHERE Active = p_active ORDER BY InstitutionSubTypeName $$;
CREATE FUNCTION Proc_InstitutionSubType_Insert(p_institutionsubtypename text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO InstitutionSubType (InstitutionSubTypeName, CreatedBy) VALUES (p_institutionsubtypename, p_createdby) ON CONFLICT DO NOTHING RETURNING InstitutionSubTypeId $$;
CREATE FUNCTION Proc_InstitutionSubType_Update(p_institutionsubtypeid integer, p_institutionsubtypename text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE InstitutionSubType SET InstitutionSubTypeName = p_institutionsubtypename, UpdatedBy = p_updatedby WHERE InstitutionSubTypeId = p_institutionsubtypeid
  AND NOT EXISTS (SELECT 1 FROM InstitutionSubType WHERE InstitutionSubTypeName = p_institutionsubtypename AND InstitutionSubTypeId <> p_institutionsubtypeid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_InstitutionSubType_UpdateStatus(p_institutionsubtypeid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE InstitutionSubType SET Active = p_active, UpdatedBy = p_updatedby WHERE InstitutionSubTypeId = p_institutionsubtypeid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_RegistrationStatus_GetById(p_statusid integer) RETURNS SETOF RegistrationStatus LANGUAGE sql AS $$ SELECT * FROM RegistrationStatus WHERE StatusId = p_statusid $$;
CREATE FUNCTION Proc_RegistrationStatus_GetByStatus(p_active boolean) RETURNS SETOF RegistrationStatus LANGUAGE sql AS $$ SELECT * FROM RegistrationStatus WHERE Active = p_active ORDER BY StatusName $$;
CREATE FUNCTION Proc_RegistrationStatus_Insert(p_statusname text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO RegistrationStatus (StatusName, CreatedBy) VALUES (p_statusname, p_createdby) ON CONFLICT DO NOTHING RETURNING StatusId $$;
CREATE FUNCTION Proc_RegistrationStatus_Update(p_statusid integer, p_statusname text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE RegistrationStatus SET StatusName = p_statusname, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE StatusId = p_statusid
  AND NOT EXISTS (SELECT 1 FROM RegistrationStatus WHERE StatusName = p_statusname AND StatusId <> p_statusid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_RegistrationStatus_UpdateStatus(p_statusid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE RegistrationStatus SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE StatusId = p_statusid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_PractitionerStatus_GetById(p_statusid integer) RETURNS SETOF PractitionerStatus LANGUAGE sql AS $$ SELECT * FROM PractitionerStatus WHERE StatusId = p_statusid $$;
CREATE FUNCTION Proc_PractitionerStatus_GetByStatus(p_active boolean) RETURNS SETOF PractitionerStatus LANGUAGE sql AS $$ SELECT * FROM PractitionerStatus WHERE Active = p_active ORDER BY StatusName $$;
CREATE FUNCTION Proc_PractitionerStatus_Insert(p_statusname text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO PractitionerStatus (StatusName, CreatedBy) VALUES (p_statusname, p_createdby) ON CONFLICT DO NOTHING RETURNING StatusId $$;
CREATE FUNCTION Proc_PractitionerStatus_Update(p_statusid integer, p_statusname text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE PractitionerStatus SET StatusName = p_statusname, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE StatusId = p_statusid
  AND NOT EXISTS (SELECT 1 FROM PractitionerStatus WHERE StatusName = p_statusname AND StatusId <> p_statusid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_PractitionerStatus_UpdateStatus(p_statusid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE PractitionerStatus SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE StatusId = p_statusid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_InstitutionNature_GetById(p_natureid integer) RETURNS SETOF InstitutionNature LANGUAGE sql AS $$ SELECT * FROM InstitutionNature WHERE InstitutionNatureId = p_natureid $$;
CREATE FUNCTION Proc_InstitutionNature_GetByStatus(p_active boolean) RETURNS SETOF InstitutionNature LANGUAGE sql AS $$ SELECT * FROM InstitutionNature WHERE Active = p_active ORDER BY NatureOfInstitution $$;
CREATE FUNCTION Proc_InstitutionNature_Insert(p_natureofinstitution text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO InstitutionNature (NatureOfInstitution, CreatedBy) VALUES (p_natureofinstitution, p_createdby) ON CONFLICT DO NOTHING RETURNING InstitutionNatureId $$;
CREATE FUNCTION Proc_InstitutionNature_Update(p_natureid integer, p_natureofinstitution text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE InstitutionNature SET NatureOfInstitution = p_natureofinstitution, UpdatedBy = p_updatedby WHERE InstitutionNatureId = p_natureid
  AND NOT EXISTS (SELECT 1 FROM InstitutionNature WHERE NatureOfInstitution = p_natureofinstitution AND InstitutionNatureId <> p_natureid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_InstitutionNature_UpdateStatus(p_natureid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE InstitutionNature SET Active = p_active, UpdatedBy = p_updatedby WHERE InstitutionNatureId = p_natureid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_DocumentCategory_GetById(p_categoryid integer) RETURNS SETOF DocumentCategory LANGUAGE sql AS $$ SELECT * FROM DocumentCategory WHERE CategoryId = p_categoryid $$;
CREATE FUNCTION Proc_DocumentCategory_GetByStatus(p_active boolean) RETURNS SETOF DocumentCategory LANGUAGE sql AS $$ SELECT * FROM DocumentCategory WHERE Active = p_active ORDER BY CategoryName $$;
CREATE FUNCTION Proc_DocumentCategory_Insert(p_categoryname text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO DocumentCategory (CategoryName, CreatedBy) VALUES (p_categoryname, p_createdby) ON CONFLICT DO NOTHING RETURNING CategoryId $$;
CREATE FUNCTION Proc_DocumentCategory_Update(p_categoryid integer, p_categoryname text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE DocumentCategory SET CategoryName = p_categoryname, UpdatedBy = p_updatedby WHERE CategoryId = p_categoryid
  AND NOT EXISTS (SELECT 1 FROM DocumentCategory WHERE CategoryName = p_categoryname AND CategoryId <> p_categoryid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_DocumentCategory_UpdateStatus(p_categoryid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE DocumentCategory SET Active = p_active, UpdatedBy = p_updatedby WHERE CategoryId = p_categoryid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_FeeCategory_GetById(p_categoryid integer) RETURNS SETOF FeeCategory LANGUAGE sql AS $$ SELECT * FROM FeeCategory WHERE CategoryId = p_categoryid $$;
CREATE FUNCTION Proc_FeeCategory_GetByStatus(p_active boolean) RETURNS SETOF FeeCategory LANGUAGE sql AS $$ SELECT * FROM FeeCategory WHERE Active = p_active ORDER BY CategoryName $$;
CREATE FUNCTION Proc_FeeCategory_Insert(p_categoryname text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO FeeCategory (CategoryName, CreatedBy) VALUES (p_categoryname, p_createdby) ON CONFLICT DO NOTHING RETURNING CategoryId $$;
CREATE FUNCTION Proc_FeeCategory_Update(p_categoryid integer, p_categoryname text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE FeeCategory SET CategoryName = p_categoryname, UpdatedBy = p_updatedby WHERE CategoryId = p_categoryid
  AND NOT EXISTS (SELECT 1 FROM FeeCategory WHERE CategoryName = p_categoryname AND CategoryId <> p_categoryid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_FeeCategory_UpdateStatus(p_categoryid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE FeeCategory SET Active = p_active, UpdatedBy = p_updatedby WHERE CategoryId = p_categoryid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_UnitSubType_GetById(p_unitsubtypeid integer) RETURNS SETOF UnitSubType LANGUAGE sql AS $$ SELECT * FROM UnitSubType WHERE UnitSubTypeId = p_unitsubtypeid $$;
CREATE FUNCTION Proc_UnitSubType_GetByStatus(p_active boolean) RETURNS SETOF UnitSubType LANGUAGE sql AS $$ SELECT * FROM UnitSubType WHERE Active = p_active ORDER BY UnitSubTypeName $$;
CREATE FUNCTION Proc_UnitSubType_Insert(p_unitsubtypename text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO UnitSubType (UnitSubTypeName, CreatedBy) VALUES (p_unitsubtypename, p_createdby) ON CONFLICT DO NOTHING RETURNING UnitSubTypeId $$;
CREATE FUNCTION Proc_UnitSubType_Update(p_unitsubtypeid integer, p_unitsubtypename text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE UnitSubType SET UnitSubTypeName = p_unitsubtypename, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE UnitSubTypeId = p_unitsubtypeid
  AND NOT EXISTS (SELECT 1 FROM UnitSubType WHERE UnitSubTypeName = p_unitsubtypename AND UnitSubTypeId <> p_unitsubtypeid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_UnitSubType_UpdateStatus(p_unitsubtypeid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE UnitSubType SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE UnitSubTypeId = p_unitsubtypeid RETURNING 1) SELECT count(*)::integer FROM u $$;

-- Title, InstitutionClass, DocumentType (no role link is stored, so roleId does not narrow the list)
CREATE FUNCTION Proc_Title_GetById(p_titleid integer) RETURNS SETOF Title LANGUAGE sql AS $$ SELECT * FROM Title WHERE TitleId = p_titleid $$;
CREATE FUNCTION Proc_Title_GetByStatus(p_active boolean) RETURNS SETOF Title LANGUAGE sql AS $$ SELECT * FROM Title WHERE Active = p_active ORDER BY TitleName $$;
CREATE FUNCTION Proc_Title_Insert(p_titlename text, p_titledescription text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO Title (TitleName, TitleDescription, CreatedBy) VALUES (p_titlename, coalesce(p_titledescription, ''), p_createdby) ON CONFLICT DO NOTHING RETURNING TitleId $$;
CREATE FUNCTION Proc_Title_Update(p_titleid integer, p_titlename text, p_titledescription text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Title SET TitleName = p_titlename, TitleDescription = coalesce(p_titledescription, ''), UpdatedBy = p_updatedby, DateLastUpdatedUtc = now()
  WHERE TitleId = p_titleid AND NOT EXISTS (SELECT 1 FROM Title WHERE TitleName = p_titlename AND TitleId <> p_titleid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Title_UpdateStatus(p_titleid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Title SET Active = p_active, UpdatedBy = p_updatedby, DateLastUpdatedUtc = now() WHERE TitleId = p_titleid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_InstitutionClass_GetById(p_institutionclassid integer) RETURNS SETOF InstitutionClass LANGUAGE sql AS $$
SELECT * FROM InstitutionClass WHERE InstitutionClassId = p_institutionclassid $$;
CREATE FUNCTION Proc_InstitutionClass_GetByStatus(p_active boolean) RETURNS SETOF InstitutionClass LANGUAGE sql AS $$
SELECT * FROM InstitutionClass WHERE Active = p_active ORDER BY InstitutionClassName $$;
CREATE FUNCTION Proc_InstitutionClass_Insert(p_institutionclassname text, p_classdescription text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO InstitutionClass (InstitutionClassName, ClassDescription, CreatedBy) VALUES (p_institutionclassname, p_classdescription, p_createdby)
ON CONFLICT DO NOTHING RETURNING InstitutionClassId $$;
CREATE FUNCTION Proc_InstitutionClass_Update(p_institutionclassid integer, p_institutionclassname text, p_classdescription text, p_updatedby text)
RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE InstitutionClass SET InstitutionClassName = p_institutionclassname, ClassDescription = p_classdescription, UpdatedBy = p_updatedby
  WHERE InstitutionClassId = p_institutionclassid
  AND NOT EXISTS (SELECT 1 FROM InstitutionClass WHERE InstitutionClassName = p_institutionclassname AND InstitutionClassId <> p_institutionclassid) RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_InstitutionClass_UpdateStatus(p_institutionclassid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE InstitutionClass SET Active = p_active, UpdatedBy = p_updatedby WHERE InstitutionClassId = p_institutionclassid RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_DocumentType_GetById(p_documenttypeid integer) RETURNS SETOF DocumentType LANGUAGE sql AS $$
SELECT * FROM DocumentType WHERE DocumentTypeId = p_documenttypeid $$;
CREATE FUNCTION Proc_DocumentType_GetByStatus(p_active boolean, p_roleid integer) RETURNS SETOF DocumentType LANGUAGE sql AS $$
SELECT * FROM DocumentType WHERE Active = p_active ORDER BY DocumentTypeName $$;
CREATE FUNCTION Proc_DocumentType_Insert(p_documenttypename text, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO DocumentType (DocumentTypeName, CreatedBy) VALUES (p_documenttypename, p_createdby) ON CONFLICT DO NOTHING RETURNING DocumentTypeId $$;
CREATE FUNCTION Proc_DocumentType_Update(p_documenttypeid integer, p_documenttypename text, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE DocumentType SET DocumentTypeName = p_documenttypename, UpdatedBy = p_updatedby WHERE DocumentTypeId = p_documenttypeid
  AND NOT EXISTS (SELECT 1 FROM DocumentType WHERE DocumentTypeName = p_documenttypename AND DocumentTypeId <> p_documenttypeid) RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_DocumentType_UpdateStatus(p_documenttypeid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE DocumentType SET Active = p_active, UpdatedBy = p_updatedby WHERE DocumentTypeId = p_documenttypeid RETURNING 1) SELECT count(*)::integer FROM u $$;

-- Fee: a new fee has Amount 0 (no caller sends one); the same category/currency/class/subtype/unit set twice is "already exists".
CREATE FUNCTION Proc_Fee_GetById(p_feeid integer) RETURNS SETOF FeeView LANGUAGE sql AS $$ SELECT * FROM FeeView WHERE FeeId = p_feeid $$;
CREATE FUNCTION Proc_Fee_GetByStatus(p_active boolean) RETURNS SETOF FeeView LANGUAGE sql AS $$ SELECT * FROM FeeView WHERE Active = p_active ORDER BY DisplayText $$;
CREATE FUNCTION Proc_Fee_Insert(p_categoryid integer, p_currencyid integer, p_institutionclassid integer, p_institutionsubtypeid integer,
  p_unitsubtypeid integer, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO Fee (CategoryId, CurrencyId, InstitutionClassId, InstitutionSubTypeId, UnitSubTypeId, CreatedBy)
VALUES (p_categoryid, p_currencyid, p_institutionclassid, p_institutionsubtypeid, p_unitsubtypeid, p_createdby) ON CONFLICT DO NOTHING RETURNING FeeId $$;
CREATE FUNCTION Proc_Fee_Update(p_feeid integer, p_categoryid integer, p_currencyid integer, p_institutionclassid integer, p_institutionsubtypeid integer,
  p_unitsubtypeid integer, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Fee SET CategoryId = p_categoryid, CurrencyId = p_currencyid, InstitutionClassId = p_institutionclassid,
  InstitutionSubTypeId = p_institutionsubtypeid, UnitSubTypeId = p_unitsubtypeid, UpdatedBy = p_updatedby WHERE FeeId = p_feeid
  AND NOT EXISTS (SELECT 1 FROM Fee WHERE CategoryId = p_categoryid AND CurrencyId = p_currencyid AND InstitutionClassId = p_institutionclassid
    AND InstitutionSubTypeId = p_institutionsubtypeid AND UnitSubTypeId = p_unitsubtypeid AND FeeId <> p_feeid) RETURNING 1)
SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_Fee_UpdateStatus(p_feeid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE Fee SET Active = p_active, UpdatedBy = p_updatedby WHERE FeeId = p_feeid RETURNING 1) SELECT count(*)::integer FROM u $$;

-- ExchangeRate: the current rate is the active one with the latest trading date.
CREATE FUNCTION Proc_ExchangeRate_Insert(p_tradingdate timestamp, p_crossrate numeric, p_createdby text) RETURNS integer LANGUAGE sql AS $$
INSERT INTO ExchangeRate (TradingDate, CrossRate, CreatedBy) VALUES (p_tradingdate, p_crossrate, p_createdby) ON CONFLICT DO NOTHING RETURNING RateId $$;
CREATE FUNCTION Proc_ExchangeRate_Update(p_rateid integer, p_tradingdate timestamp, p_crossrate numeric, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE ExchangeRate SET TradingDate = p_tradingdate, CrossRate = p_crossrate, UpdatedBy = p_updatedby WHERE RateId = p_rateid
  AND NOT EXISTS (SELECT 1 FROM ExchangeRate WHERE TradingDate = p_tradingdate AND RateId <> p_rateid) RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_ExchangeRate_UpdateStatus(p_rateid integer, p_active boolean, p_updatedby text) RETURNS integer LANGUAGE sql AS $$
WITH u AS (UPDATE ExchangeRate SET Active = p_active, UpdatedBy = p_updatedby WHERE RateId = p_rateid RETURNING 1) SELECT count(*)::integer FROM u $$;
CREATE FUNCTION Proc_ExchangeRate_GetById(p_rateid integer) RETURNS SETOF ExchangeRate LANGUAGE sql AS $$ SELECT * FROM ExchangeRate WHERE RateId = p_rateid $$;
CREATE FUNCTION Proc_ExchangeRate_GetByDate(p_tradingdate timestamp) RETURNS SETOF ExchangeRate LANGUAGE sql AS $$
SELECT * FROM ExchangeRate WHERE TradingDate::date = p_tradingdate::date ORDER BY Active DESC, TradingDate DESC $$;
CREATE FUNCTION Proc_ExchangeRate_GetByStatus(p_active boolean) RETURNS SETOF ExchangeRate LANGUAGE sql AS $$
SELECT * FROM ExchangeRate WHERE Active = p_active ORDER BY TradingDate DESC $$;
CREATE FUNCTION Proc_ExchangeRate_GetCurrent() RETURNS SETOF ExchangeRate LANGUAGE sql AS $$
SELECT * FROM ExchangeRate WHERE Active ORDER BY TradingDate DESC LIMIT 1 $$;
