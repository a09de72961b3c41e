/*
 * Integration tests that resolve business-layer services from the shared app fixture and run them
 * against the live database. Results are checked through return values, follow-up reads and, in
 * one place, a raw SQL query through CertificateTests.Sql. Each test builds its own uniquely named
 * rows from GUID fragments or AccountJobsTests.Unique, so reruns and the other tests in the "app"
 * collection do not collide. The last test also posts through a signed-in HTTP client, so it
 * relies on the fixture's sign-in as well as its service provider.
 */
using System.Text.Json;
using Data.Access;
using TALTETRA;
using TALTETRA.Config;
using Xunit;

/// <summary>
/// The business layer over the real DbHelper and database: a reference-data round trip, the
/// administrator's credentials, DbHelper's binding of positional, null and named values, and what
/// the mappers read from each procedure's columns.
/// </summary>
[Collection("app")]
public class DataLayerTests(AppFixture app)
{
    [Fact]
    public async Task ReferenceDataRoundTripThroughTheBusinessLayer()
    {
        var bl = app.Service<ICountryBL>();
        // Eight hex characters from a fresh GUID make the name unique, so the Single lookup below
        // can only match the row this run created.
        var name = "Country " + Guid.NewGuid().ToString("N")[..8];
        var country = new Country { CountryName = name, CountryAlias = null, CountryCode = "ZZ", TelephoneDialCode = "+999", CreatedBy = "test", UpdatedBy = "test", Active = true };

        // The first Save must succeed and a second Save of the same object must report false, so
        // the business layer refuses to insert the same country twice.
        Assert.True(await bl.Save(country));
        Assert.False(await bl.Save(country));

        // Save returns only a flag, so the new row and its id are found by listing active
        // countries and matching the unique name. A null alias may come back as null or empty.
        var saved = (await bl.GetByStatus(true)).Single(c => c.CountryName == name);
        Assert.True(string.IsNullOrEmpty(saved.CountryAlias));
        saved.CountryName = name + " renamed";
        saved.UpdatedBy = "test";
        // The rename is confirmed by reading the row again by id, not only by the returned flag.
        Assert.True(await bl.Update(saved));
        Assert.Equal(name + " renamed", (await bl.GetById(saved.CountryId)).CountryName);

        // UpdateStatus takes the new state from the object's Active flag. After it is set to
        // false, the row must leave the active list and appear in the inactive one.
        saved.Active = false;
        Assert.True(await bl.UpdateStatus(saved));
        Assert.DoesNotContain(await bl.GetByStatus(true), c => c.CountryId == saved.CountryId);
        Assert.Contains(await bl.GetByStatus(false), c => c.CountryId == saved.CountryId);
    }

    [Fact]
    public async Task AdministratorCredentialsAreAcceptedAndAWrongPasswordRefused()
    {
        var bl = app.Service<IPersonLoginBL>();
        // Authenticate returns a login object rather than a flag. A positive PersonId means the
        // credentials were accepted, and a wrong password gives PersonId 0 instead of null or an
        // exception.
        Assert.True((await bl.Authenticate(new PersonLogin { UserName = AppFixture.Admin, Password = AppFixture.AdminPassword })).PersonId > 0);
        Assert.Equal(0, (await bl.Authenticate(new PersonLogin { UserName = AppFixture.Admin, Password = "wrong" })).PersonId);
    }

    [Fact]
    public async Task NamedParametersPageSearchAndSortTheInstitutionList()
    {
        // Two institutions are created. The first one's registration number is the search term
        // below, and the second is looked for in the unpaged active list.
        var (first, _, regNo) = await CertificateTests.NewInstitution();
        var (second, _, _) = await CertificateTests.NewInstitution();
        var bl = app.Service<IInstitutionBL>();

        // The arguments are active flag, page number, page size, search term, sort column and
        // direction. With a page size of 1, one item comes back while the total and filtered
        // counts both cover every active institution, which is at least the two just made.
        var (page, total, filtered) = await bl.GetByStatusOptimized(true, 1, 1, "", "InstitutionName", "asc");
        Assert.Single(page);
        Assert.True(total >= 2 && filtered == total);
        // Searching by the unique registration number with an empty sort column must cut the
        // filtered count to 1 and return the first institution.
        var (found, _, matching) = await bl.GetByStatusOptimized(true, 1, 10, regNo, "", "asc");
        Assert.Equal(first, Assert.Single(found).InstitutionId);
        Assert.Equal(1, matching);
        // With up to 500 rows per page, the ascending and descending name lists must differ, which
        // shows that the direction argument reaches the query.
        var ascending = (await bl.GetByStatusOptimized(true, 1, 500, "", "InstitutionName", "asc")).Items.Select(i => i.InstitutionName).ToList();
        var descending = (await bl.GetByStatusOptimized(true, 1, 500, "", "InstitutionName", "desc")).Items.Select(i => i.InstitutionName).ToList();
        Assert.NotEqual(ascending, descending);
        Assert.Contains(await bl.GetByStatus(true), i => i.InstitutionId == second);
    }

    [Fact]
    public async Task ListsCarryTheirActiveFlagsAndIdentityTypesComeFromTheirOwnTable()
    {
        // Assert.All passes on an empty list, so the application saved below makes sure the active
        // application list has at least one row to check.
        Assert.All(await app.Service<ICityBL>().GetByStatus(true), c => Assert.True(c.Active));
        var applications = app.Service<IApplicationBL>();
        Assert.True(await applications.Save(new Application { CouncilId = 1, InstitutionName = "Clinic " + AccountJobsTests.Unique(), InstitutionNatureId = 1, ApplicationNatureId = 1, CreatedBy = "test" }));
        Assert.All(await applications.GetByStatus(true), a => Assert.True(a.Active));
        // IdentityTypeBL is built by hand from the registered IDbHelper and IAppConfig rather than
        // resolved. Its active list must be exactly these two names, in this order.
        var identityTypes = new IdentityTypeBL(new IdentityTypeDAL(app.Service<IDbHelper>(), app.Service<IAppConfig>()));
        Assert.Equal(["National ID", "Passport"], (await identityTypes.GetByStatus(true)).Select(t => t.IdentityTypeName));
    }

    [Fact]
    public async Task InvoiceAddressesAreTheOrganisationsAndTheClientsAndDocumentUpdatesRecordTheUpdater()
    {
        var (institution, _, _) = await CertificateTests.NewInstitution();
        var invoiceId = await app.Service<IInvoiceBL>().CreateInvoice(1, institution, 1, "Registration fee", "test");
        var address = await app.Service<IInvoiceAddressBL>().GetByInvoiceId(invoiceId);
        // The invoice address must join both sides. The organisation address id matches the nested
        // OrgAddress and the client address id matches the nested Client, each carrying its
        // expected first line.
        Assert.Equal((address.OrganisationAddressId, "1 Registry Street"), (address.OrgAddress.AddressId, address.OrgAddress.AddressLine1));
        Assert.Equal((address.ClientAddressId, "12 Samora Machel Ave"), (address.Client.AddressId, address.Client.AddressLine1));

        var uploads = app.Service<IUploadBL>();
        var document = new Document { InstitutionId = institution, DocumentTypeId = 4, CategoryId = 1, DocumentName = "Plan", DocumentFileType = "application/pdf", DocumentFileExtension = ".pdf", Data = [1], CreatedBy = "creator@test.local" };
        // Save returns the new document id. It is stored on the object so that the later Update
        // targets the same row.
        document.DocumentId = await uploads.Save(document);
        document.DocumentDescription = "Second floor";
        document.UpdatedBy = "editor@test.local";
        // Update returns a count. The raw SQL read then checks that UpdatedBy was taken from the
        // object's editor value and was not left as the creator.
        Assert.True(await uploads.Update(document) > 0);
        Assert.Equal("editor@test.local", (await CertificateTests.Sql("SELECT UpdatedBy FROM Document WHERE DocumentId = $1", document.DocumentId))[0]);
    }

    [Fact]
    public async Task AnApprovedEmailUpdateMayKeepThePractitionersOwnLoginName()
    {
        // The unique suffix feeds the last name, practice number, email and phone, and the phone
        // takes only its first seven characters.
        var s = AccountJobsTests.Unique();
        var input = JsonSerializer.Serialize(new
        {
            TitleId = 1, FirstName = "Tariro", LastName = "L" + s, GenderId = 2, DateOfBirth = "1985-03-04", ProfessionId = 1, StatusId = 1, PracticeNumber = "P" + s,
            Email = new { EmailTypeId = 1, EmailAddress = s + "@prac.test" }, Phone = new { CountryId = 1, PhoneTypeId = 1, Number = "071" + s[..7] }, Login = new { }, InstitutionList = new string[0]
        });
        // The practitioner is created through the signed-in HTTP endpoint. Its JSON answer carries
        // the new person id as a string in referenceId.
        var saved = await (await app.SignIn()).PostAsync("/Practitioner/Save", new FormUrlEncodedContent(new Dictionary<string, string> { ["input"] = input }));
        var id = long.Parse(JsonDocument.Parse(await saved.Content.ReadAsStringAsync()).RootElement.GetProperty("referenceId").GetString());
        // Exactly one contact email must exist after the save. Its id and address are reused
        // unchanged in the proposed data.
        var email = Assert.Single(await app.Service<IPersonEmailBL>().GetContactEmails(id));

        var bl = app.Service<IChangeRequestBL>();
        var request = new ChangeRequest { EntityType = "PractitionerEmail", EntityId = id, ChangeType = "UpdateEmail", ChangeDescription = "Work address", SubmittedBy = "admin@localhost", CreatedBy = "admin@localhost" };
        // The proposed email keeps the same address and changes only the email type to 2, so
        // applying it must not be refused because the address is already the practitioner's own
        // login name.
        request.SetProposedData(new { EmailId = email.EmailId, email.EmailAddress, IsPrimary = true, PersonId = id, EmailTypeId = 2 });
        var requestId = await bl.Save(request);
        var pending = await bl.GetById(requestId);
        // Approval is stored through UpdateStatus before ApplyChanges is called for the request.
        pending.Status = "Approved";
        pending.ReviewedBy = pending.UpdatedBy = "admin@localhost";
        Assert.True(await bl.UpdateStatus(pending));
        Assert.True(await bl.ApplyChanges(requestId));
        // After the changes are applied there is still a single email, now of type 2, so the
        // existing row was changed rather than a second one added.
        Assert.Equal(2, Assert.Single(await app.Service<IPersonEmailBL>().GetContactEmails(id)).EmailTypeId);
    }
}
