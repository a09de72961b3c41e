-- Part 1 seed rows: reference data with the ids appsettings.json names, the menus and role menus, and the first administrator
-- (admin@localhost / Admin#2026; Password = EncryptionBL.HashPassword(salt, password), PBKDF2-HMAC-SHA256 of the password with the salt, 600000 rounds, as hex).
INSERT INTO LoginStatus (StatusId, StatusName, StatusDescription, AllowLogin, CreatedBy) VALUES
(1, 'Active', 'May sign in', true, 'system'), (2, 'Locked', 'Locked out', false, 'system'), (3, 'Deactivated', 'Account closed', false, 'system');
INSERT INTO Role (RoleId, RoleName, RoleDescription, ReadWrite, CreatedBy) VALUES
(1, 'Administrator', 'Runs the system', true, 'system'), (2, 'Practitioner', 'Registered practitioner', true, 'system'),
(17, 'Finance', 'Invoices and payments', true, 'system'), (4, 'Councils', 'Council reviewers', false, 'system'),
(9, 'Secretary General', 'Approves changes and certificates', true, 'system'), (11, 'Deputy Secretary General', 'Inspections and approvals', true, 'system');
INSERT INTO Person (PersonId, FirstName, LastName, CreatedBy) VALUES (1, 'System', 'Administrator', 'system');
INSERT INTO PersonLogin (PersonId, RoleId, StatusId, UserName, Password, PasswordSalt, CreatedBy)
VALUES (1, 1, 1, 'admin@localhost', 'F3B54C91E1B488B05AFA51C0E14BAC5DBE1EF8390DCE42DAA3F3344732B47AE3', 'Qk7dR2mXa9P', 'system');
INSERT INTO ContactEmail (EmailId, EmailTypeId, EmailAddress, IsPrimary, CreatedBy) VALUES ('00000000-0000-0000-0001-000000000001', 2, 'admin@localhost', true, 'system');
INSERT INTO PersonEmail (PersonId, EmailId) VALUES (1, '00000000-0000-0000-0001-000000000001');

-- Menus: top-level groups (ParentId NULL) and their pages; a role is given whole groups.
INSERT INTO ApplicationMenu (MenuId, ParentId, Position, MenuCaption, Controller, ActionName, NavigationUrl, DefaultIcon, CreatedBy)
SELECT m.*, 'system' FROM (VALUES
(1, NULL::integer, 1, 'Dashboard', 'Dashboard', 'Index', '/Dashboard/Index', 'fa fa-home'),
(100, NULL, 2, 'Institutions', NULL, NULL, NULL, 'fa fa-hospital'),
(101, 100, 1, 'Institutions', 'Institution', 'InstitutionList', '/Institution/InstitutionList', NULL),
(102, 100, 2, 'Applications', 'Application', 'ApplicationList', '/Application/ApplicationList', NULL),
(103, 100, 3, 'Approvals', 'Approval', 'ApprovalList', '/Approval/ApprovalList', NULL),
(104, 100, 4, 'Renewals', 'Renewal', 'RenewalList', '/Renewal/RenewalList', NULL),
(105, 100, 5, 'Certification', 'Certification', 'CertificationList', '/Certification/CertificationList', NULL),
(106, 100, 6, 'Certificate Reprints', 'CertificateReprint', 'ReprintQueue', '/CertificateReprint/ReprintQueue', NULL),
(107, 100, 7, 'Inspections', 'Institution', 'InstitutionInspection', '/Institution/InstitutionInspection', NULL),
(200, NULL, 3, 'Practitioners', NULL, NULL, NULL, 'fa fa-user-md'),
(201, 200, 1, 'Practitioners', 'Practitioner', 'PractitionerList', '/Practitioner/PractitionerList', NULL),
(300, NULL, 4, 'Finance', NULL, NULL, NULL, 'fa fa-money'),
(301, 300, 1, 'Invoices', 'Invoice', 'InvoiceList', '/Invoice/InvoiceList', NULL),
(302, 300, 2, 'Organisation', 'Organisation', 'OrgList', '/Organisation/OrgList', NULL),
(303, 300, 3, 'Fees', 'Fee', 'FeeList', '/Fee/FeeList', NULL),
(400, NULL, 5, 'Reports', NULL, NULL, NULL, 'fa fa-bar-chart'),
(401, 400, 1, 'Compliance', 'Report', 'Compliance', '/Report/Compliance', NULL),
(402, 400, 2, 'Facilities', 'Report', 'FacilityList', '/Report/FacilityList', NULL),
(403, 400, 3, 'Certificates', 'Report', 'Certificates', '/Report/Certificates', NULL),
(404, 400, 4, 'Invoices', 'Report', 'Invoices', '/Report/Invoices', NULL),
(405, 400, 5, 'Documents', 'Report', 'Documents', '/Report/Documents', NULL),
(406, 400, 6, 'Surveys', 'Report', 'Surveys', '/Report/Surveys', NULL),
(500, NULL, 6, 'Change Requests', NULL, NULL, NULL, 'fa fa-exchange'),
(501, 500, 1, 'Pending Requests', 'ChangeRequestReview', 'PendingRequests', '/sg/change-request', NULL),
(502, 500, 2, 'Request History', 'ChangeRequestReview', 'History', '/sg/change-request/history', NULL),
(503, 500, 3, 'Pending Deletions', 'ChangeRequestReview', 'PendingDeletions', '/sg/change-request/pending-deletions', NULL),
(504, 500, 4, 'Deletion History', 'ChangeRequestReview', 'DeletionHistory', '/sg/change-request/deletion-history', NULL),
(505, 500, 5, 'Edit Institutions', 'AdminInstitution', 'InstitutionList', '/admin/institution/list', NULL),
(506, 500, 6, 'Institution Changes', 'AdminInstitution', 'PendingChanges', '/admin/institution/pending-changes', NULL),
(507, 500, 7, 'Institution Deletions', 'AdminInstitution', 'DeletionRequests', '/admin/institution/deletion-requests', NULL),
(508, 500, 8, 'Edit Practitioners', 'AdminPractitioner', 'PractitionerList', '/admin/practitioner/list', NULL),
(509, 500, 9, 'Practitioner Changes', 'AdminPractitioner', 'PendingChanges', '/admin/practitioner/pending-changes', NULL),
(510, 500, 10, 'Practitioner Deletions', 'AdminPractitioner', 'DeletionRequests', '/admin/practitioner/deletion-requests', NULL),
(600, NULL, 7, 'Setup', NULL, NULL, NULL, 'fa fa-cogs'),
(601, 600, 1, 'Countries', 'Country', 'CountryList', '/Country/CountryList', NULL),
(602, 600, 2, 'Provinces', 'Province', 'ProvinceList', '/Province/ProvinceList', NULL),
(603, 600, 3, 'Cities', 'City', 'CityList', '/City/CityList', NULL),
(604, 600, 4, 'Councils', 'Council', 'CouncilList', '/Council/CouncilList', NULL),
(605, 600, 5, 'Professions', 'Profession', 'ProfessionList', '/Profession/ProfessionList', NULL),
(606, 600, 6, 'Designation Types', 'DesignationType', 'DesignationList', '/DesignationType/DesignationList', NULL),
(607, 600, 7, 'Institution Types', 'InstitutionType', 'InstitutionTypeList', '/InstitutionType/InstitutionTypeList', NULL),
(608, 600, 8, 'Institution Sub Types', 'InstitutionSubType', 'SubTypeList', '/InstitutionSubType/SubTypeList', NULL),
(609, 600, 9, 'Institution Classes', 'InstitutionClass', 'ClassList', '/InstitutionClass/ClassList', NULL),
(610, 600, 10, 'Nature of Institution', 'NatureOfInstitution', 'NatureList', '/NatureOfInstitution/NatureList', NULL),
(611, 600, 11, 'Unit Sub Types', 'UnitSubType', 'UnitSubTypeList', '/UnitSubType/UnitSubTypeList', NULL),
(612, 600, 12, 'Document Categories', 'DocumentCategory', 'DocumentCategoryList', '/DocumentCategory/DocumentCategoryList', NULL),
(613, 600, 13, 'Document Types', 'DocumentType', 'DocumentTypeList', '/DocumentType/DocumentTypeList', NULL),
(614, 600, 14, 'Practitioner Statuses', 'PractitionerStatus', 'StateList', '/PractitionerStatus/StateList', NULL),
(615, 600, 15, 'Registration Statuses', 'RegistrationStatus', 'StatusList', '/RegistrationStatus/StatusList', NULL),
(616, 600, 16, 'Mail Templates', 'Mail', 'MailList', '/Mail/MailList', NULL),
(700, NULL, 8, 'Security', NULL, NULL, NULL, 'fa fa-lock'),
(701, 700, 1, 'Users', 'Profile', 'UserList', '/Profile/UserList', NULL),
(702, 700, 2, 'Roles', 'Role', 'RoleList', '/Role/RoleList', NULL),
(800, NULL, 9, 'My Practice', NULL, NULL, NULL, 'fa fa-briefcase'),
(801, 800, 1, 'My Institutions', 'Institution', 'InstitutionList', '/Institution/InstitutionList', NULL),
(802, 800, 2, 'My Invoices', 'Invoice', 'InvoiceList', '/Invoice/InvoiceList', NULL),
(803, 800, 3, 'My Certificates', 'Certification', 'PracCertificationList', '/Certification/PracCertificationList', NULL),
(804, 800, 4, 'My Renewals', 'Renewal', 'RenewalList', '/Renewal/RenewalList', NULL),
(805, 800, 5, 'My Practitioner Record', 'Practitioner', 'PractitionerList', '/Practitioner/PractitionerList', NULL),
(900, NULL, 10, 'My Account', NULL, NULL, NULL, 'fa fa-user'),
(901, 900, 1, 'Notifications', 'UserNotification', 'NotificationList', '/UserNotification/NotificationList', NULL),
(902, 900, 2, 'Change Password', 'Account', 'ChangePassword', '/Account/ChangePassword', NULL),
(903, 900, 3, 'Profile Picture', 'Account', 'UploadAvatar', '/Account/UploadAvatar', NULL),
(904, 900, 4, 'Change E-mail', 'Account', 'ChangeEmail', '/Account/ChangeEmail', NULL)
) m;
INSERT INTO RoleMenu (RoleId, MenuId, CreatedBy)
SELECT g.RoleId, m.MenuId, 'system' FROM ApplicationMenu m JOIN (VALUES
(1, ARRAY[1, 100, 200, 300, 400, 500, 600, 700, 900]), (2, ARRAY[1, 800, 900]), (17, ARRAY[1, 300, 400, 900]), (4, ARRAY[1, 100, 900]),
(9, ARRAY[1, 100, 200, 400, 500, 900]), (11, ARRAY[1, 100, 200, 400, 500, 900])) g(RoleId, Groups) ON coalesce(m.ParentId, m.MenuId) = ANY (g.Groups);

INSERT INTO Title (TitleId, TitleName, TitleDescription) VALUES
(1, 'Mr', 'Mister'), (2, 'Mrs', 'Missus'), (3, 'Ms', 'Ms'), (4, 'Miss', 'Miss'), (5, 'Dr', 'Doctor'), (6, 'Prof', 'Professor');
INSERT INTO Gender (GenderId, GenderName, GenderCode) VALUES (1, 'Male', 'M'), (2, 'Female', 'F');
INSERT INTO Race (RaceId, RaceName, RaceCode) VALUES (1, 'African', 'AF'), (2, 'Asian', 'AS'), (3, 'Coloured', 'CO'), (4, 'White', 'WH'), (5, 'Other', 'OT');
INSERT INTO IdentityType (IdentityTypeId, IdentityTypeName) VALUES (1, 'National ID'), (2, 'Passport');
INSERT INTO EmailType (EmailTypeId, EmailTypeName) VALUES (1, 'Personal'), (2, 'Work');
INSERT INTO PhoneType (PhoneTypeId, PhoneTypeName) VALUES (1, 'Mobile'), (2, 'Landline'), (3, 'Fax');
INSERT INTO AddressType (AddressTypeId, AddressTypeName) VALUES (1, 'Physical'), (2, 'Postal');
INSERT INTO CommentType (CommentTypeId, CommentTypeName) VALUES (1, 'General'), (2, 'Internal');
INSERT INTO Country (CountryId, CountryName, CountryAlias, CountryCode, TelephoneDialCode) VALUES
(1, 'Zimbabwe', 'ZIM', 'ZW', '+263'), (2, 'South Africa', 'RSA', 'ZA', '+27'), (3, 'Zambia', 'ZAM', 'ZM', '+260'),
(4, 'Botswana', 'BOT', 'BW', '+267'), (5, 'Mozambique', 'MOZ', 'MZ', '+258');
INSERT INTO Province (ProvinceId, CountryId, ProvinceName, ProvinceCode) VALUES
(1, 1, 'Harare', 'HA'), (2, 1, 'Bulawayo', 'BU'), (3, 1, 'Manicaland', 'MA'), (4, 1, 'Mashonaland Central', 'MC'), (5, 1, 'Mashonaland East', 'ME'),
(6, 1, 'Mashonaland West', 'MW'), (7, 1, 'Masvingo', 'MV'), (8, 1, 'Matabeleland North', 'MN'), (9, 1, 'Matabeleland South', 'MS'), (10, 1, 'Midlands', 'MI');
INSERT INTO City (CityId, CountryId, ProvinceId, CityName, CityCode) VALUES
(1, 1, 1, 'Harare', 'HRE'), (2, 1, 1, 'Chitungwiza', 'CHT'), (3, 1, 2, 'Bulawayo', 'BYO'), (4, 1, 3, 'Mutare', 'MUT'), (5, 1, 4, 'Bindura', 'BIN'),
(6, 1, 5, 'Marondera', 'MRD'), (7, 1, 6, 'Chinhoyi', 'CHN'), (8, 1, 7, 'Masvingo', 'MVG'), (9, 1, 8, 'Hwange', 'HWA'), (10, 1, 9, 'Gwanda', 'GWA'),
(11, 1, 10, 'Gweru', 'GWE'), (12, 1, 10, 'Kwekwe', 'KWE');
INSERT INTO Council (CouncilId, CouncilName, CouncilCode) VALUES
(1, 'Medical and Dental Practitioners Council', 'MDPCZ'), (2, 'Nurses Council', 'NCZ'), (3, 'Pharmacists Council', 'PCZ'),
(4, 'Allied Health Practitioners Council', 'AHPCZ'), (5, 'Environmental Health Practitioners Council', 'EHPCZ');
INSERT INTO Profession (ProfessionId, ProfessionName) VALUES
(1, 'Medical Practitioner'), (2, 'Dental Practitioner'), (3, 'Nurse'), (4, 'Pharmacist'), (5, 'Radiographer'), (6, 'Laboratory Scientist'), (7, 'Physiotherapist');
INSERT INTO Currency (CurrencyId, CountryId, CurrencyName, CurrencyCode, CurrencySymbol, CurrencyCulture) VALUES
(1, 1, 'US Dollar', 'USD', '$', 'en-US'), (2, 1, 'Zimbabwe Gold', 'ZWG', 'ZiG', 'en-ZW');
INSERT INTO PractitionerStatus (StatusId, StatusName) VALUES (1, 'Active'), (2, 'Suspended'), (3, 'Inactive');
INSERT INTO RegistrationStatus (StatusId, StatusName) VALUES
(1, 'Pending'), (2, 'Registered'), (3, 'Pending Inspection'), (4, 'Inspected'), (5, 'Approved'), (6, 'Pending Renewal'), (7, 'Closed');
INSERT INTO InstitutionType (InstitutionTypeId, InstitutionTypeName) VALUES
(1, 'Hospital'), (2, 'Clinic'), (3, 'Pharmacy'), (4, 'Laboratory'), (5, 'Dental Surgery'), (6, 'Medical Surgery');
INSERT INTO InstitutionSubType (InstitutionSubTypeId, InstitutionSubTypeName) VALUES (1, 'General'), (2, 'Specialist'), (3, 'Day Hospital'), (4, 'Maternity');
INSERT INTO InstitutionClass (InstitutionClassId, InstitutionClassName, ClassDescription) VALUES
(1, 'Class A', 'More than 50 beds'), (2, 'Class B', '10 to 50 beds'), (3, 'Class C', 'Fewer than 10 beds');
INSERT INTO InstitutionNature (InstitutionNatureId, NatureOfInstitution) VALUES (1, 'Private'), (2, 'Public'), (3, 'Mission'), (4, 'Non-Governmental');
INSERT INTO DesignationType (DesignationTypeId, DesignationTypeName) VALUES (1, 'Urban'), (2, 'Rural'), (3, 'Peri-Urban');
INSERT INTO UnitSubType (UnitSubTypeId, UnitSubTypeName) VALUES (1, 'Theatre'), (2, 'Laboratory'), (3, 'Pharmacy'), (4, 'Radiology'), (5, 'Outpatients');
INSERT INTO ApplicationNature (ApplicationNatureId, NatureOfApplication) VALUES (1, 'New Registration'), (2, 'Renewal'), (3, 'Change of Ownership'), (4, 'Relocation');
INSERT INTO DocumentCategory (CategoryId, CategoryName) VALUES (1, 'Registration'), (2, 'Inspection'), (3, 'Payment');
-- DocumentTypeId 9 is the inspection report (InstitutionController tests for it).
INSERT INTO DocumentType (DocumentTypeId, DocumentTypeName) VALUES
(1, 'Application Form'), (2, 'Practising Certificate'), (3, 'Proof of Payment'), (4, 'Floor Plan'), (5, 'Lease Agreement or Title Deeds'),
(6, 'Staff List'), (7, 'Equipment List'), (8, 'Company Registration Certificate'), (9, 'Inspection Report');
INSERT INTO Bank (BankId, BankName, SwiftCode) VALUES (1, 'CBZ Bank', 'COBZZWHA'), (2, 'Stanbic Bank', 'SBICZWHX'), (3, 'FBC Bank', 'FBCPZWHA');
INSERT INTO BankAccountType (AccountTypeId, AccountTypeName) VALUES (1, 'Current'), (2, 'Savings'), (3, 'Foreign Currency');
INSERT INTO PaymentType (PaymentTypeId, PaymentTypeName, PaymentTypeCode, PaymentTypeDescription) VALUES
(1, 'EFT', 'EFT', 'Bank transfer'), (2, 'PayNow', 'PAYNOW', 'Online payment through Paynow'), (3, 'EcoCash', 'ECOCASH', 'EcoCash mobile money');
INSERT INTO InvoiceStatus (StatusId, StatusName) VALUES (1, 'Paid'), (2, 'Outstanding');
INSERT INTO FeeCategory (CategoryId, CategoryName) VALUES (1, 'Registration'), (2, 'Renewal');
INSERT INTO Fee (FeeId, CategoryId, CurrencyId, Amount) VALUES (1, 1, 1, 100.00), (2, 2, 1, 80.00);
INSERT INTO ExchangeRate (RateId, TradingDate, CrossRate) VALUES (1, '2026-01-01', 26.80);

-- Later inserts take the next id after the seeded ones.
DO $$ DECLARE t text; c text;
BEGIN
  FOR t, c IN SELECT table_name, column_name FROM information_schema.columns WHERE table_schema = 'public' AND is_identity = 'YES' LOOP
    EXECUTE format('SELECT setval(pg_get_serial_sequence(%L, %L), max(%I)) FROM %I', t, c, c, t);
  END LOOP;
END $$;
