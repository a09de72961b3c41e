-- Part 3 seed rows: the mail templates appsettings.json names (MailTemplateKey; slots {0}, {1}, ... are filled from each caller's data)
-- and the organisation (OrganisationId 1) that raises invoices, with an address and a bank account.
INSERT INTO MailTemplate (MailId, MailName, Subject, Body, CreatedBy) VALUES
(1, 'ForgotPassword', '{0}: your password was reset', '<p>Your {0} password has been reset.</p><p>User name: {1}<br/>New password: {2}</p><p>Please change it after you sign in.</p>', 'system'),
(2, 'EmailChangeRequest', 'Confirm your new e-mail address', '<p>Dear {0},</p><p>A change of your e-mail address from {1} to {2} was requested.</p><p><a href="{3}">Confirm the change</a></p>', 'system'),
(3, 'NewInvoice', 'New invoice', '<p>A new invoice has been issued for your institution. Please sign in to view and pay it.</p>', 'system'),
(4, 'CertificateSaved', 'Certificate issued: {0}', '<p>The registration certificate of {1} has been issued.</p><p><a href="{2}">View the certificate</a></p>', 'system'),
(5, 'StaffNotification', '{0} needs your attention', '<p>Dear {2},</p><p>{1} has been submitted and needs your attention.</p>', 'system'),
(6, 'InstitutionRegistration', 'Welcome to the registry', '<p>Dear {0} {1},</p><p>Your practitioner account has been created.</p>', 'system'),
(7, 'StaffNotificationDocumentUploaded', 'Document uploaded: {0}', '<p>{0} has uploaded a document.</p><p><a href="{1}">View the documents</a></p>', 'system'),
(8, 'StaffNotificationPaymentReceived', 'Payment received: {0}', '<p>A payment from {0} has been recorded.</p><p><a href="{1}">View the invoice</a></p>', 'system'),
(9, 'NewInstitutionComment', 'New comment on {0}', '<p>A comment was added to {0}:</p><p>{1}</p>', 'system'),
(10, 'Registration', 'Welcome to the registry', '<p>Dear {0} {1},</p><p>Your registration has been received. Sign in at <a href="{2}">{2}</a>.</p>', 'system'),
(11, 'EmailChangeConfirmation', 'Your e-mail address was changed', '<p>Your e-mail address has been changed.</p>', 'system');
ALTER TABLE MailTemplate ALTER MailId RESTART WITH 12;

INSERT INTO Organisation (OrganisationId, OrganisationName, OrganisationCode, RegistrationNumber, VATRegistrationNumber, EmailAddress, TelephoneNumber, CreatedBy)
VALUES (1, 'Health Registry', 'HR001', 'REG-0001', 'VAT-0001', 'registry@localhost', '+000 000 0000', 'system');
ALTER TABLE Organisation ALTER OrganisationId RESTART WITH 2;
INSERT INTO Address (AddressId, AddressTypeId, CityId, AddressLine1, AddressLine2, PostalCode, CreatedBy)
VALUES ('00000000-0000-0000-0000-000000000001', (SELECT min(AddressTypeId) FROM AddressType), (SELECT min(CityId) FROM City), '1 Registry Street', 'Central', '0000', 'system');
INSERT INTO OrganisationAddress (OrganisationId, AddressId, CreatedBy) VALUES (1, '00000000-0000-0000-0000-000000000001', 'system');
INSERT INTO BankAccount (OrganisationId, AccountTypeId, BankId, AccountName, AccountNumber, BranchName, BranchCode, CreatedBy)
VALUES (1, (SELECT min(AccountTypeId) FROM BankAccountType), (SELECT min(BankId) FROM Bank), 'Health Registry', '0000000001', 'Main', '001', 'system');
