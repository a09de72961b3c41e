/*
 * Tests the practitioner screens end to end: adding through the form or the JSON save, edits and
 * institution links that are filed as pending change requests, self-service limits for a signed-in
 * practitioner, email changes, and admin grid, duplicate and deletion pages. NewPractitioner and
 * NewInstitution build the records, Post reads each JSON answer, and Requests reads back the
 * change requests filed against an entity. Each test uses a fresh suffix from Unique so names,
 * emails and practice numbers don't collide.
 */
using System.Net;
using System.Text.Json;
using TALTETRA;
using TALTETRA.Dto;
using Xunit;

[Collection("app")]
public class PractitionerTests(AppFixture app)
{
    /// <summary>
    /// The first 10 hex digits of a new GUID.
    /// </summary>
    static string Unique() => Guid.NewGuid().ToString("N")[..10];

    /// <summary>
    /// Builds the form for /Practitioner/Add. The phone is "077" plus the suffix's first 7
    /// characters, so a 10-character suffix gives a 10-character number.
    /// </summary>
    static Dictionary<string, string> Form(string s) => new()
    {
        ["Login.RoleId"] = "2", ["TitleId"] = "1", ["FirstName"] = "Tariro", ["LastName"] = "L" + s, ["GenderId"] = "2", ["DateOfBirth"] = "1985-03-04",
        ["ProfessionId"] = "1", ["StatusId"] = "1", ["PracticeNumber"] = "P" + s, ["PracticeStartDate"] = "2012-01-01", ["Email.EmailTypeId"] = "1",
        ["Email.EmailAddress"] = s + "@prac.test", ["Phone.CountryId"] = "1", ["Phone.PhoneTypeId"] = "1", ["Phone.Number"] = "077" + s[..7]
    };

    /// <summary>
    /// Posts url-encoded fields and parses the body as JSON. A non-JSON reply makes the parse
    /// throw.
    /// </summary>
    static async Task<JsonElement> Post(HttpClient client, string url, Dictionary<string, string> fields) =>
        JsonDocument.Parse(await (await client.PostAsync(url, new FormUrlEncodedContent(fields))).Content.ReadAsStringAsync()).RootElement;

    /// <summary>A practitioner made through the JSON save; returns its id (= PersonId for practitioners the save makes).</summary>
    static async Task<long> NewPractitioner(HttpClient client, string s, string lastName = null)
    {
        // An empty Login and an empty InstitutionList make a practitioner with no institution
        // links. The phone prefix "071" keeps it apart from the form's "077" numbers.
        var input = JsonSerializer.Serialize(new
        {
            TitleId = 1, FirstName = "Tariro", LastName = lastName ?? "L" + s, GenderId = 2, DateOfBirth = "1985-03-04", ProfessionId = 1, StatusId = 1,
            PracticeNumber = "P" + s, Email = new { EmailTypeId = 1, EmailAddress = s + "@prac.test" }, Phone = new { CountryId = 1, PhoneTypeId = 1, Number = "071" + s[..7] },
            Login = new { }, InstitutionList = new string[0]
        });
        var r = await Post(client, "/Practitioner/Save", new() { ["input"] = input });
        Assert.True(r.GetProperty("success").GetBoolean(), r.ToString());
        // referenceId is read as a string and parsed into the id the tests use for both
        // PractitionerId and PersonId.
        return long.Parse(r.GetProperty("referenceId").GetString());
    }

    /// <summary>
    /// Saved directly through the business layer with status 2, and returns the new id from the
    /// result's Value.
    /// </summary>
    async Task<int> NewInstitution(string s) => (await app.Service<IInstitutionBL>().Save(new InstitutionDto
    {
        InstitutionTypeId = 1, DesignationTypeId = 1, CouncilId = 1, StatusId = 2, InstitutionName = "Clinic " + s, RegistrationNumber = "R" + s, CreatedBy = "test",
        Address = new AddressInputDto { AddressLine1 = "1 Road", CityId = 1 }, Phone = new ContactPhoneInputDto(), Email = new ContactEmailInputDto { EmailAddress = s + "@clinic.test" }
    })).Value;

    /// <summary>The mail sink's output once it shows text (the sink prints a moment after the app's send returns).</summary>
    string MailWith(string text)
    {
        // The loop has no delay. It checks the output at most ten times, and the output is
        // returned whether or not the text showed up, so the caller's assertion decides.
        for (var i = 0; i < 10 && !app.Mail.Output.Contains(text); i++) { }
        return app.Mail.Output;
    }

    Task<List<ChangeRequest>> Requests(string entityType, long id) => app.Service<IChangeRequestBL>().GetByEntity(entityType, id);

    [Fact]
    public async Task AddMailsThePractitionerAndTheGridFindsThem()
    {
        var client = await app.SignIn();
        var s = Unique();
        Assert.Contains("id=\"grid\"", await client.GetStringAsync("/Practitioner/PractitionerList"));
        var add = await AppFixture.PostForm(client, "/Practitioner/Add", Form(s));
        Assert.Equal(HttpStatusCode.Redirect, add.StatusCode);
        // The add must mail the new practitioner's address.
        Assert.Contains(s + "@prac.test", MailWith(s + "@prac.test"));
        // Searching by the unique last name must give exactly one filtered record with its
        // practice number.
        var grid = await client.GetStringAsync($"/Practitioner/GetPractitionerList?draw=3&pageNumber=1&pageSize=10&searchTerm=L{s}");
        Assert.Contains("\"recordsFiltered\":1", grid);
        Assert.Contains("P" + s, grid);
    }

    [Fact]
    public async Task AddAndSaveRefuseAnEmailAlreadyInUse()
    {
        var client = await app.SignIn();
        var s = Unique();
        await NewPractitioner(client, s);
        // The email is already used by the practitioner saved above, so the form comes back with
        // status 200 and the message instead of redirecting.
        var add = await AppFixture.PostForm(client, "/Practitioner/Add", Form(s));
        Assert.Equal(HttpStatusCode.OK, add.StatusCode);
        Assert.Contains("This email address already exists in the system.", await add.Content.ReadAsStringAsync());
        // The JSON save checks the email too, even with almost every other field missing.
        var save = await Post(client, "/Practitioner/Save", new() { ["input"] = JsonSerializer.Serialize(new { FirstName = "X", Email = new { EmailAddress = s + "@prac.test" } }) });
        Assert.False(save.GetProperty("success").GetBoolean());
        Assert.Equal("Email address already exists in the system.", save.GetProperty("message").GetString());
    }

    [Fact]
    public async Task SaveCreatesAPractitionerWithAPractitionerLogin()
    {
        var client = await app.SignIn();
        var s = Unique();
        var id = await NewPractitioner(client, s);
        Assert.Equal("L" + s, (await app.Service<IPractitionerBL>().GetPractitioner(id)).LastName);
        // The save must also write an audit row for the practitioner whose data holds the last
        // name.
        Assert.Contains("L" + s, (string)(await CertificateTests.Sql("SELECT Data FROM AuditLog WHERE TableName = 'Practitioner' AND PrimaryKeyValues = $1", $"{id}"))[0]);
        // The save makes a login with the email as username.
        var login = await app.Service<IPersonLoginBL>().GetByUsername(new PersonLogin { UserName = s + "@prac.test" });
        Assert.Equal(2, login.Role.RoleId);
    }

    [Fact]
    public async Task EditSubmitsChangesAsAPendingRequest()
    {
        var client = await app.SignIn();
        var s = Unique();
        var id = await NewPractitioner(client, s);
        var page = await client.GetStringAsync($"/practitioner/edit?pId={id}&pracId={id}");
        Assert.Contains("L" + s, page);
        Assert.All(new[] { "id=\"address-form\"", "id=\"email-form\"", "id=\"phone-form\"", "area = 2" }, f => Assert.Contains(f, page));
        // Changes the first name and status. Edits only file a request; they don't change the
        // record.
        var input = JsonSerializer.Serialize(new { PractitionerId = id, PersonId = id, FirstName = "Renamed", LastName = "L" + s, ProfessionId = 1, StatusId = 2 });
        var r = await Post(client, "/Practitioner/Update", new() { ["input"] = input });
        Assert.True(r.GetProperty("success").GetBoolean());
        // Exactly one request must be filed, an Update still Pending, whose description reports
        // the name change.
        var request = Assert.Single(await Requests("Practitioner", id));
        Assert.Equal(("Update", "Pending"), (request.ChangeType, request.Status));
        Assert.Contains("Name changed.", request.ChangeDescription);
        Assert.Contains("L" + s, await client.GetStringAsync("/admin/practitioner/pending-changes"));
        // The stored first name is unchanged until the request is approved.
        Assert.Equal("Tariro", (await app.Service<IPractitionerBL>().GetPractitioner(id)).FirstName);
        var sg = await app.SignIn(await AccountJobsTests.AddUser(app, 9), AccountJobsTests.Password);
        // The role-9 user's details page must list the status change from the saved value to the
        // posted one.
        Assert.Contains("<tr><td>Status</td><td>Active</td><td>Suspended</td></tr>", await sg.GetStringAsync($"/sg/change-request/details/{request.ChangeRequestId}"));
    }

    [Fact]
    public async Task APractitionerOpensAndChangesOnlyTheirOwnRecord()
    {
        var s = Unique();
        var other = await NewPractitioner(await app.SignIn(), Unique());
        // Saved with its own login, so the test can sign in as this practitioner.
        var own = await app.Service<IPractitionerBL>().Save(new Practitioner
        {
            FirstName = "Rudo", LastName = "L" + s, ProfessionId = 1, PracticeNumber = "P" + s, CreatedBy = "test", Email = new ContactEmail { EmailAddress = s + "@prac.test", EmailTypeId = 1 },
            Phone = new ContactPhone(), Login = new PersonLogin { UserName = s + "@prac.test", Password = "Prac#2026", RoleId = 2 }
        });
        var prac = await app.SignIn(s + "@prac.test", "Prac#2026");
        Assert.Contains("L" + s, await prac.GetStringAsync($"/practitioner/edit?pId={own}&pracId={own}"));
        // Opening another practitioner's edit page redirects away.
        Assert.Equal(HttpStatusCode.Redirect, (await prac.GetAsync($"/practitioner/edit?pId={other}&pracId={other}")).StatusCode);
        string Input(long id) => JsonSerializer.Serialize(new { PractitionerId = id, PersonId = id, FirstName = "Renamed", LastName = "L" + s, ProfessionId = 1 });
        // Updating another practitioner's record must fail and file no request.
        Assert.False((await Post(prac, "/Practitioner/Update", new() { ["input"] = Input(other) })).GetProperty("success").GetBoolean());
        Assert.Empty(await Requests("Practitioner", other));
        Assert.True((await Post(prac, "/Practitioner/Update", new() { ["input"] = Input(own) })).GetProperty("success").GetBoolean());
        // Truncated JSON must produce the generic error message in the JSON answer, not an
        // exception page.
        var bad = await Post(prac, "/Practitioner/Update", new() { ["input"] = "{\"PractitionerId\":" });
        Assert.Equal(SystemMessages.Message.ErrorMessage, bad.GetProperty("message").GetString());
    }

    [Fact]
    public async Task AddThatSavesNothingMailsNobody()
    {
        var client = await app.SignIn();
        // The leading "a" makes sure the suffix holds a letter, so its upper-case form always
        // differs from the saved email.
        var s = "a" + Unique()[..9];
        await NewPractitioner(client, s);
        var form = Form(s);
        form["Email.EmailAddress"] = s.ToUpper() + "@prac.test";
        // The email differs only in case. The form is refused (status 200, no redirect), so no
        // welcome mail may go to the upper-case address.
        Assert.Equal(HttpStatusCode.OK, (await AppFixture.PostForm(client, "/Practitioner/Add", form)).StatusCode);
        Assert.DoesNotContain(s.ToUpper() + "@prac.test", MailWith(s.ToUpper() + "@prac.test"));
    }

    [Fact]
    public async Task DeactivateSetsTheChosenStatus()
    {
        var client = await app.SignIn();
        var s = Unique();
        var id = await NewPractitioner(client, s);
        Assert.Contains("Deactivate", await client.GetStringAsync($"/Practitioner/Delete/{id}"));
        var fields = new Dictionary<string, string>
        {
            ["PractitionerId"] = $"{id}", ["PersonId"] = $"{id}", ["FirstName"] = "Tariro", ["LastName"] = "L" + s, ["ProfessionId"] = "1", ["PracticeNumber"] = "P" + s, ["StatusId"] = "3"
        };
        // The delete form sets status 3, and that exact status must be stored.
        Assert.Equal(HttpStatusCode.Redirect, (await AppFixture.PostForm(client, "/Practitioner/Delete", fields, $"/Practitioner/Delete/{id}")).StatusCode);
        Assert.Equal(3, (await app.Service<IPractitionerBL>().GetPractitioner(id)).StatusId);
    }

    [Fact]
    public async Task LinksPrimaryContactAndInChargeAreFiledAsChangeRequests()
    {
        var client = await app.SignIn();
        var s = Unique();
        var id = await NewPractitioner(client, s);
        var inst = await NewInstitution(s);
        // A random link id, unlikely to exist, so the Delete request is simply filed against it.
        var link = Random.Shared.Next(1_000_000, int.MaxValue);
        async Task Ok(string action, Dictionary<string, string> f) => Assert.True((await Post(client, "/PractitionerInstitution/" + action, f)).GetProperty("success").GetBoolean(), action);
        // Six actions, each filed as a request instead of applied. The sorted ChangeTypes below
        // make filing order irrelevant: both link saves give LinkPractitioners, the remove gives
        // RemovePractitioner, the demotion and in-charge save are filed under
        // PractitionersInCharge, and the delete under the link's own id.
        await Ok("SaveInstitutions", new() { ["input"] = $"{{\"PersonId\":{id},\"PractitionerId\":{id},\"InstitutionList\":[\"{inst}\"]}}" });
        await Ok("SavePractioners", new() { ["input"] = $"{{\"InstitutionId\":{inst},\"PractitionerList\":[\"{id}\"]}}" });
        await Ok("RemovePractitioner", new() { ["institutionId"] = $"{inst}", ["practitionerId"] = $"{id}" });
        await Ok("UpdatePractitionerStatus", new() { ["institutionId"] = $"{inst}", ["practitionerId"] = $"{id}", ["isPrimaryContact"] = "false" });
        await Ok("SavePractitionersInCharge", new() { ["input"] = $"{{\"InstitutionId\":{inst},\"PractitionerList\":[\"{id}\"]}}" });
        await Ok("Delete", new() { ["id"] = $"{link}", ["pid"] = $"{id}", ["institutionId"] = $"{inst}" });
        Assert.Equal(["LinkPractitioners", "LinkPractitioners", "RemovePractitioner"], (await Requests("PractitionerInstitution", inst)).Select(r => r.ChangeType).Order());
        Assert.Equal(["DemoteFromPrimaryContact", "SetPractitionersInCharge"], (await Requests("PractitionersInCharge", inst)).Select(r => r.ChangeType).Order());
        Assert.Equal("DeleteLink", Assert.Single(await Requests("PractitionerInstitution", link)).ChangeType);
    }

    [Fact]
    public async Task LinkRequestsAnswerBadInputWithoutSaving()
    {
        var client = await app.SignIn();
        // A null payload, an unknown institution id and a non-numeric link id each get their own
        // message.
        var empty = await Post(client, "/PractitionerInstitution/SaveInstitutions", new() { ["input"] = "null" });
        Assert.Equal("Invalid request", empty.GetProperty("message").GetString());
        var unknown = await Post(client, "/PractitionerInstitution/SaveInstitutions", new() { ["input"] = "{\"PersonId\":1,\"PractitionerId\":1,\"InstitutionList\":[\"-1\"]}" });
        Assert.Equal("Failed to submit the linking request", unknown.GetProperty("message").GetString());
        var bad = await Post(client, "/PractitionerInstitution/Delete", new() { ["id"] = "x", ["pid"] = "1", ["institutionId"] = "1" });
        Assert.Equal("An error occurred while processing your request", bad.GetProperty("message").GetString());
    }

    [Fact]
    public async Task EmailChangeMailsAVerificationLinkAndNewAddressesAreAddedDirectly()
    {
        var client = await app.SignIn();
        var s = Unique();
        var id = await NewPractitioner(client, s);
        string Input(string old, string @new, bool primary) => JsonSerializer.Serialize(new { PersonId = id, OldEmail = old, NewEmail = @new, IsPrimary = primary, EmailTypeId = 1 });
        async Task<JsonElement> Change(string input) => JsonDocument.Parse(await (await AppFixture.PostForm(client, "/Email/ChangePractitionerEmail", new() { ["input"] = input }, $"/admin/practitioner/edit/{id}")).Content.ReadAsStringAsync()).RootElement;
        // Changing the primary email goes out as a verification mail to the new address. The check
        // reads the text after the last mention of that address.
        var change = await Change(Input(s + "@prac.test", "n" + s + "@prac.test", true));
        Assert.True(change.GetProperty("success").GetBoolean());
        // In the quoted-printable mail body the query's "=" appears as "=3D".
        Assert.Contains("/practitioner/verify-email-change?token=3D", MailWith($"<n{s}@prac.test>").Split($"<n{s}@prac.test>")[^1].Replace("='\nb'", ""));
        // An empty old email means adding a new non-primary address, which is saved at once and
        // shows on the edit page.
        var add = await Change(Input("", "w" + s + "@prac.test", false));
        Assert.Equal("Email Address Added.", add.GetProperty("message").GetString());
        Assert.Contains("w" + s + "@prac.test", await client.GetStringAsync($"/admin/practitioner/edit/{id}"));
        // An address already used as a login username is refused.
        var taken = await Change(Input(s + "@prac.test", AppFixture.Admin, true));
        Assert.Equal("The email address is already in use as a login username.", taken.GetProperty("message").GetString());
    }

    [Fact]
    public async Task AdminGridEmailAndDuplicatePagesShowThePractitioner()
    {
        var client = await app.SignIn();
        var s = Unique();
        var id = await NewPractitioner(client, s);
        // A second practitioner with the same last name, which the duplicate finder must list by
        // id with the reason "Same name".
        var twin = await NewPractitioner(client, Unique(), "L" + s);
        Assert.Contains("id=\"grid\"", await client.GetStringAsync("/admin/practitioner/list"));
        Assert.Contains($"/admin/practitioner/edit/{id}", await client.GetStringAsync($"/admin/practitioner/get-practitioner-list?draw=1&pageNumber=1&pageSize=10&searchTerm=L{s}"));
        var emailId = (await app.Service<IPersonEmailBL>().GetContactEmails(id)).Single().EmailId;
        Assert.Contains(s + "@prac.test", await client.GetStringAsync($"/admin/practitioner/practitioner-email/{id}/{emailId}"));
        // An email id that isn't a GUID gives a JSON failure instead of an error page.
        Assert.Equal("{\"success\":false}", await client.GetStringAsync($"/admin/practitioner/practitioner-email/{id}/not-a-guid"));
        var duplicates = await client.GetStringAsync($"/admin/practitioner/find-duplicates-by-id/{id}");
        Assert.Contains($"value=\"{twin}\"", duplicates);
        Assert.Contains("Same name", duplicates);
    }

    [Fact]
    public async Task DeletionRequestIsListedAndASecondOneRefused()
    {
        var client = await app.SignIn();
        var s = Unique();
        var id = await NewPractitioner(client, s);
        var fields = new Dictionary<string, string> { ["practitionerId"] = $"{id}", ["reason"] = "twin " + s };
        // A deletion request answers with a redirect. It then appears with its reason on the
        // deletion list and links to the details page from pending changes.
        Assert.Equal(HttpStatusCode.Redirect, (await client.PostAsync("/admin/practitioner/request-delete", new FormUrlEncodedContent(fields))).StatusCode);
        Assert.Contains("twin " + s, await client.GetStringAsync("/admin/practitioner/deletion-requests"));
        Assert.Contains($"/sg/change-request/deletion-details/{(await Requests("Practitioner", id))[0].ChangeRequestId}\"", await client.GetStringAsync("/admin/practitioner/pending-changes"));
        // An unknown practitioner gets no request filed.
        await client.PostAsync("/admin/practitioner/request-delete", new FormUrlEncodedContent(new Dictionary<string, string> { ["practitionerId"] = "-1", ["reason"] = "none" }));
        Assert.Empty(await Requests("Practitioner", -1));
        // A second request for the same practitioner is refused with a message on the list page,
        // leaving one request.
        await client.PostAsync("/admin/practitioner/request-delete", new FormUrlEncodedContent(fields));
        Assert.Contains("There is already a pending deletion request", await client.GetStringAsync("/admin/practitioner/list"));
        Assert.Single(await Requests("Practitioner", id));
    }

    [Fact]
    public async Task EmailPageIsClosedWhileAnEmailRequestIsPending()
    {
        var client = await app.SignIn();
        var id = await NewPractitioner(client, Unique());
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/admin/practitioner/edit/{id}")).StatusCode);
        // A pending PractitionerEmail request for this person must turn the edit page, which
        // opened before, into a redirect with a notice on the list.
        await app.Service<IChangeRequestBL>().Save(new ChangeRequest { EntityType = "PractitionerEmail", EntityId = id, ChangeType = "Update", Status = "Pending", CreatedBy = "test", SubmittedBy = "test" });
        var edit = await client.GetAsync($"/admin/practitioner/edit/{id}");
        Assert.Equal(HttpStatusCode.Redirect, edit.StatusCode);
        Assert.Contains("pending change request", await client.GetStringAsync("/admin/practitioner/list"));
    }
}
