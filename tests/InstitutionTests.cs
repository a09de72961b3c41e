/*
 * End-to-end tests that drive the institution, application, contact, unit and comment screens
 * through signed-in HTTP clients from the shared fixture, then check the outcome through
 * business-layer services or raw SQL. The helpers scrape the first numeric option of a named
 * select from a page, post form fields or a single JSON input field, and create institutions,
 * staff and practitioners with GUID-based values so that tests in the shared collection do not
 * collide. NewInstitution posts the Add form, finds the new row in the grid by its registration
 * number and parses the id from the row's action link, and most tests start from it. Staff and
 * NewPractitioner sign in people under other role ids, so their answers can be compared with the
 * administrator's.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Rendering;
using TALTETRA;
using Xunit;

[Collection("app")]
public class InstitutionTests(AppFixture app)
{
    /// <summary>
    /// Ten hex characters from a new GUID, used wherever a name, number or email local part must
    /// not repeat across runs.
    /// </summary>
    static string U() => Guid.NewGuid().ToString("N")[..10];

    /// <summary>
    /// Takes the text from the select whose name matches up to the next closing select tag
    /// (Singleline lets .*? cross lines), then returns the first option value made of digits.
    /// Placeholder options with an empty value are skipped, and a missing select or option yields
    /// an empty string. For example, a CouncilId select with options "" and "3" gives "3".
    /// </summary>
    static string Option(string page, string name) =>
        Regex.Match(Regex.Match(page, $"name=\"{Regex.Escape(name)}\".*?</select>", RegexOptions.Singleline).Value, "value=\"(\\d+)\"").Groups[1].Value;

    /// <summary>
    /// Parses the whole response body as JSON and returns its root element, so a body that is not
    /// JSON makes the test throw.
    /// </summary>
    static async Task<JsonElement> Json(HttpResponseMessage r) => JsonDocument.Parse(await r.Content.ReadAsStringAsync()).RootElement;

    static Task<HttpResponseMessage> Post(HttpClient c, string url, Dictionary<string, string> f) => c.PostAsync(url, new FormUrlEncodedContent(f));

    /// <summary>
    /// Sends one input field whose JSON holds the institution id followed by the extra text. The
    /// extra text must begin with a comma, as in ,"Conditions":"x", because it is appended straight
    /// after the id.
    /// </summary>
    static Task<HttpResponseMessage> Act(HttpClient c, string action, int id, string extra = "") =>
        Post(c, "/Institution/" + action, new() { ["input"] = $"{{\"InstitutionId\":{id}{extra}}}" });

    /// <summary>
    /// Reads the stored institution directly from the business layer, bypassing HTTP.
    /// </summary>
    Task<Institution> Get(int id) => app.Service<IInstitutionBL>().GetById(id);

    /// <summary>
    /// Saves a person whose login has the given role, then returns a client signed in as that
    /// person with the same password.
    /// </summary>
    async Task<HttpClient> Staff(int roleId)
    {
        var email = $"staff{U()}@test.local";
        await app.Service<IPersonBL>().Save(new Person
        {
            FirstName = "Staff", LastName = U(), CreatedBy = "test",
            Email = new ContactEmail { EmailAddress = email, EmailTypeId = 1 },
            Login = new PersonLogin { UserName = email, Password = "Staff#2026", RoleId = roleId }
        });
        return await app.SignIn(email, "Staff#2026");
    }

    /// <summary>
    /// A name or phone can be passed in so that a test can create a second institution sharing
    /// them. Otherwise a fresh name is generated, and the phone gets six GUID characters after a
    /// fixed prefix.
    /// </summary>
    async Task<(int Id, string Name, string Number)> NewInstitution(HttpClient c, string name = null, string phone = null)
    {
        name ??= "Inst " + U();
        var number = "R" + U();
        // The Add page is fetched first because the select option values are scraped from it
        // rather than assumed.
        var page = await c.GetStringAsync("/Institution/Add");
        var r = await AppFixture.PostForm(c, "/Institution/Add", new()
        {
            ["InstitutionName"] = name, ["RegistrationNumber"] = number, ["InstitutionTypeId"] = Option(page, "InstitutionTypeId"),
            ["DesignationTypeId"] = Option(page, "DesignationTypeId"), ["CouncilId"] = Option(page, "CouncilId"), ["StatusId"] = Option(page, "StatusId"),
            ["Address.AddressLine1"] = "1 Main Road", ["Address.CityId"] = Option(page, "Address.CityId"), ["Phone.Number"] = phone ?? "0771" + U()[..6],
            ["Email.EmailAddress"] = $"{U()}@inst.local"
        });
        // A redirect marks a successful Add. A rejected Add is answered with the form again and
        // status 200, as the duplicate test shows.
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        // The registration number is unique, so searching the grid by it must return the new
        // institution as the first row.
        var grid = await Json(await c.GetAsync("/Institution/GetInstitutionList?draw=1&pageNumber=1&pageSize=10&searchTerm=" + Uri.EscapeDataString(number)));
        var row = grid.GetProperty("data")[0];
        Assert.Equal(name, row.GetProperty("institutionName").GetString());
        // Add does not return the id, so it is parsed from the edit link with flag=0 in the row's
        // action HTML. The same HTML must also link to the document list for that id.
        var id = int.Parse(Regex.Match(row.GetProperty("action").GetString(), "edit/(\\d+)\\?flag=0").Groups[1].Value);
        Assert.Contains($"/upload/documentlist/{id}'", row.GetProperty("action").GetString());
        return (id, name, number);
    }

    [Fact]
    public async Task AddedInstitutionIsListedAndItsManageLinkOpensTheManagePage()
    {
        var c = await app.SignIn();
        // The list page must load for the administrator before any institution is added.
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync("/Institution/InstitutionList")).StatusCode);
        var (id, name, _) = await NewInstitution(c);
        var page = await c.GetStringAsync($"/Institution/Edit/{id}?flag=0");
        Assert.Contains(name, page);
        Assert.Contains("1 Main Road", page);
        Assert.Contains("@inst.local", page);
        // The AuditLog row for this table and key must record CREATE. If no row is found, the
        // null-conditional index yields null and the assertion fails instead of throwing.
        Assert.Equal("CREATE", (await CertificateTests.Sql("SELECT Operation FROM AuditLog WHERE TableName = 'Institution' AND PrimaryKeyValues = $1", id.ToString()))?[0]);
    }

    [Fact]
    public async Task AddingADuplicateRegistrationNumberIsRefused()
    {
        var c = await app.SignIn();
        var (_, _, number) = await NewInstitution(c);
        var page = await c.GetStringAsync("/Institution/Add");
        // Only the registration number repeats, and StatusId and city are left out. The duplicate
        // is answered with the page itself (200), and the already-exists message is HTML-encoded
        // in it, hence the decode.
        var r = await AppFixture.PostForm(c, "/Institution/Add", new()
        {
            ["InstitutionName"] = "Dup " + U(), ["RegistrationNumber"] = number, ["InstitutionTypeId"] = Option(page, "InstitutionTypeId"),
            ["DesignationTypeId"] = Option(page, "DesignationTypeId"), ["CouncilId"] = Option(page, "CouncilId"), ["Address.AddressLine1"] = "x",
            ["Phone.Number"] = "1", ["Email.EmailAddress"] = "x@inst.local"
        });
        Assert.Equal(HttpStatusCode.OK, r.StatusCode);
        Assert.Contains(SystemMessages.Message.AddAlreadyExist, WebUtility.HtmlDecode(await r.Content.ReadAsStringAsync()));
    }

    [Fact]
    public async Task EditingSubmitsAChangeRequestAndLeavesTheInstitutionUnchanged()
    {
        var c = await app.SignIn();
        var (id, name, number) = await NewInstitution(c);
        // The last argument is the edit page URL. The edit redirects but keeps the stored name,
        // because the rename becomes a single Update change request whose proposed data holds the
        // new name.
        var r = await AppFixture.PostForm(c, "/Institution/Edit", new() { ["InstitutionId"] = id.ToString(), ["InstitutionName"] = name + " Renamed", ["RegistrationNumber"] = number }, $"/Institution/Edit/{id}?flag=0");
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        Assert.Equal(name, (await Get(id)).InstitutionName);
        var request = Assert.Single(await app.Service<IChangeRequestBL>().GetByEntity("Institution", id));
        Assert.Equal("Update", request.ChangeType);
        Assert.Contains("Renamed", request.ProposedData);
    }

    [Fact]
    public async Task DeactivatedInstitutionLeavesTheListAndAnUnknownOneStaysOnThePage()
    {
        var c = await app.SignIn();
        var (id, name, number) = await NewInstitution(c);
        // The delete page shows the institution before the confirmation is posted.
        Assert.Contains(name, await c.GetStringAsync($"/Institution/Delete/{id}"));
        var r = await AppFixture.PostForm(c, "/Institution/Delete", new() { ["InstitutionId"] = id.ToString() }, $"/Institution/Delete/{id}");
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        // The institution is deactivated rather than removed, so GetById still returns it with
        // Active false.
        Assert.False((await Get(id)).Active);
        // Searching by its registration number afterwards returns no rows, so the deactivated
        // institution is left out of the grid.
        var grid = await Json(await c.GetAsync("/Institution/GetInstitutionList?draw=1&pageNumber=1&pageSize=10&searchTerm=" + number));
        Assert.Equal(0, grid.GetProperty("data").GetArrayLength());
        // Id 0 matches no institution. The controller stays on the page with 200 rather than
        // redirecting.
        r = await AppFixture.PostForm(c, "/Institution/Delete", new() { ["InstitutionId"] = "0" }, $"/Institution/Delete/{id}");
        Assert.Equal(HttpStatusCode.OK, r.StatusCode);
    }

    [Fact]
    public async Task LifecycleMovesTheStatusAndRegistrationRaisesAnInvoice()
    {
        var c = await app.SignIn();
        var (id, name, _) = await NewInstitution(c);
        // The actions run in this order against one institution, and each must report success and
        // leave the named status. The sequence goes from Registered to Approved, through a renewal
        // request and renewal, then closes and reopens back at Registered.
        foreach (var (action, status) in new[] { ("Register", "Registered"), ("Inspect", "Pending Inspection"), ("Inspected", "Inspected"), ("Approve", "Approved"),
            ("RequestRenewal", "Pending Renewal"), ("Renew", "Registered"), ("Closure", "Closed"), ("ReOpen", "Registered") })
        {
            var j = await Json(await Act(c, action, id));
            Assert.Equal(SystemMessages.Message.UpdateSuccessful, j.GetProperty("message").GetString());
            Assert.Equal(status, (await Get(id)).Status.StatusName);
        }
        // Searching invoices by the unique name must find exactly one, even though the status
        // returns to Registered after Renew and again after ReOpen.
        var (invoices, _, _) = await app.Service<IInvoiceBL>().GetAllInvoices(1, 10, name, null, null);
        Assert.Single(invoices);
        // The approval and renewal lists must both include the institution, and its name must show
        // on each list page.
        Assert.Contains(await app.Service<IInstitutionApprovalBL>().GetAllApprovals(), a => a.Institution.InstitutionId == id);
        Assert.Contains(await app.Service<IInstitutionRenewalBL>().GetAllRenewals(), a => a.Institution.InstitutionId == id);
        Assert.Contains(name, await c.GetStringAsync("/Approval/ApprovalList"));
        // The approval edit route for this id redirects to the institution's edit page, which is
        // compared by the raw Location value.
        Assert.Equal($"/institution/edit/{id}", (await c.GetAsync($"/Approval/Edit/{id}")).Headers.Location?.OriginalString);
        Assert.Contains(name, await c.GetStringAsync("/Renewal/RenewalList"));
        // The status list page must carry its status in its data URL. The status data call,
        // filtered by name, must return this institution.
        Assert.Contains("status=Registered", await c.GetStringAsync("/Institution/InstitutionListStatus?status=Registered"));
        Assert.Contains(name, await c.GetStringAsync("/Institution/GetInstitutionListStatus?status=Registered&draw=1&pageNumber=1&pageSize=10&searchTerm=" + Uri.EscapeDataString(name)));
    }

    [Fact]
    public async Task RegisteringWithoutContactsAndBadInputAreAnswered()
    {
        var c = await app.SignIn();
        var page = await c.GetStringAsync("/Institution/Add");
        var name = "Bare " + U();
        // The application carries only a name and a council, so the institution reached from it
        // has no address, phone or email.
        await AppFixture.PostForm(c, "/Application/Add", new() { ["InstitutionName"] = name, ["CouncilId"] = Option(page, "CouncilId") });
        var app1 = (await app.Service<IApplicationBL>().GetByStatus(true)).First(a => a.InstitutionName == name);
        // With flag=1 the edit route is given an application id. The institution id to register is
        // read from the page's hidden InstitutionId field.
        var r = await c.GetAsync($"/Institution/Edit/{app1.ApplicationId}?flag=1");
        Assert.Equal(HttpStatusCode.OK, r.StatusCode);
        var id = int.Parse(Regex.Match(await r.Content.ReadAsStringAsync(), "name=\"InstitutionId\" type=\"hidden\" value=\"(\\d+)\"").Groups[1].Value);
        var j = await Json(await Act(c, "Register", id));
        // Registering an institution without contacts is refused with the minimum-requirements
        // message rather than changing its status.
        Assert.Equal(SystemMessages.Message.MinimumRegistrationRecquirementsNotCompleted, j.GetProperty("message").GetString());
        // Input that is not JSON still gets a JSON answer, with success false. A renewal request
        // for id 0 gets success false and the update-failed message.
        j = await Json(await Post(c, "/Institution/Register", new() { ["input"] = "not json" }));
        Assert.False(j.GetProperty("success").GetBoolean());
        j = await Json(await Act(c, "RequestRenewal", 0));
        Assert.Equal((false, SystemMessages.Message.UpdateFailed), (j.GetProperty("success").GetBoolean(), j.GetProperty("message").GetString()));
    }

    [Fact]
    public async Task CompiledViewsReadTheCamelCaseStatusAndWireTheTealTheme()
    {
        // The inspection page, opened as role 11, must read each row's status from the camel-case
        // item.status property in its script.
        Assert.Contains("Status: item.status ||", await (await Staff(11)).GetStringAsync("/Institution/InstitutionInspection"));
        // The theme-settings view type is looked up by name in the application assembly and run
        // with a bare ViewContext whose writer captures the HTML. The anchor for the teal theme
        // must carry the theme-selector toggle attribute.
        var page = (RazorPage)Activator.CreateInstance(typeof(Program).Assembly.GetType("AspNetCoreGeneratedDocument.Views_Shared__ThemeSetting"));
        var writer = new StringWriter();
        page.ViewContext = new ViewContext { Writer = writer };
        await page.ExecuteAsync();
        Assert.Contains("data-toggle=\"theme-selector\"", Regex.Match(writer.ToString(), "<a [^>]*theme-teal[^>]*>").Value);
    }

    [Fact]
    public async Task InspectionQueueIsForTheDeputySecretaryGeneral()
    {
        var admin = await app.SignIn();
        var (id, name, number) = await NewInstitution(admin);
        // After the institution is moved to inspection, the administrator's request for the
        // inspection queue is redirected, while a role 11 user gets the page with its data URL.
        await Act(admin, "Inspect", id);
        var r = await admin.GetAsync("/Institution/InstitutionInspection");
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        var dsg = await Staff(11);
        Assert.Contains("GetInstitutionInspection", await dsg.GetStringAsync("/Institution/InstitutionInspection"));
        // The row is taken from the first page. The same search with an offset of 10 must return
        // nothing, because the unique number matches a single institution and the offset is
        // applied.
        var grid = await Json(await dsg.GetAsync("/Institution/GetInstitutionInspection?draw=1&start=0&length=10&searchTerm=" + number));
        var row = grid.GetProperty("data")[0];
        Assert.Equal(0, (await Json(await dsg.GetAsync("/Institution/GetInstitutionInspection?draw=2&start=10&length=10&searchTerm=" + number))).GetProperty("data").GetArrayLength());
        Assert.Equal(name, row.GetProperty("institutionName").GetString());
        Assert.False(string.IsNullOrEmpty(row.GetProperty("councilName").GetString()));
        // Before the document is saved, the manage HTML offers no mark-as-inspected call. After a
        // document with DocumentTypeId 9 is saved for the institution, the call appears with this
        // id.
        Assert.DoesNotContain("markAsInspected", row.GetProperty("manage").GetString());
        await app.Service<IUploadBL>().Save(new Document { InstitutionId = id, DocumentTypeId = 9, CategoryId = 1, DocumentName = "report.pdf", Data = [1], CreatedBy = "test" });
        // This request pages with pageNumber and pageSize instead of start and length, and the row
        // is still found by its number.
        grid = await Json(await dsg.GetAsync("/Institution/GetInstitutionInspection?draw=1&pageNumber=1&pageSize=10&searchTerm=" + number));
        Assert.Contains($"markAsInspected({id})", grid.GetProperty("data")[0].GetProperty("manage").GetString());
        await Act(dsg, "Inspected", id);
        Assert.Equal("Inspected", (await Get(id)).Status.StatusName);
    }

    [Fact]
    public async Task ConditionsAreAppliedForTheSecretaryGeneralAndRequestedForOthers()
    {
        var admin = await app.SignIn();
        var (id, _, _) = await NewInstitution(admin);
        // The administrator's change only submits a request and leaves Conditions as the empty
        // string.
        var j = await Json(await Act(admin, "UpdateConditions", id, ",\"Conditions\":\"Admin wish\""));
        Assert.Equal("Conditions update request submitted for approval", j.GetProperty("message").GetString());
        Assert.Equal("", (await Get(id)).Conditions);
        // A role 9 user changes the conditions directly. Sending the same text again is answered
        // as no change.
        var sg = await Staff(9);
        j = await Json(await Act(sg, "UpdateConditions", id, ",\"Conditions\":\"No night shifts\""));
        Assert.True(j.GetProperty("success").GetBoolean());
        Assert.Equal("No night shifts", (await Get(id)).Conditions);
        j = await Json(await Act(sg, "UpdateConditions", id, ",\"Conditions\":\"No night shifts\""));
        Assert.Equal("No changes detected in conditions", j.GetProperty("message").GetString());
    }

    [Fact]
    public async Task ApplicationsAreAddedEditedReviewedImportedAndDeleted()
    {
        var c = await app.SignIn();
        var page = await c.GetStringAsync("/Application/Add");
        var name = "Appl " + U();
        // Council, institution nature and application nature each take the first option scraped
        // from the Add page.
        var r = await AppFixture.PostForm(c, "/Application/Add", new()
        {
            ["InstitutionName"] = name, ["PractitionerFirstname"] = "Ann", ["PractitionerSurname"] = "Moyo", ["CouncilId"] = Option(page, "CouncilId"),
            ["InstitutionNatureId"] = Option(page, "InstitutionNatureId"), ["ApplicationNatureId"] = Option(page, "ApplicationNatureId")
        });
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        Assert.Contains(name, await c.GetStringAsync("/Application/ApplicationList"));
        // The id of the new application is found through the business layer by its unique name.
        var id = (await app.Service<IApplicationBL>().GetByStatus(true)).First(a => a.InstitutionName == name).ApplicationId;
        r = await AppFixture.PostForm(c, "/Application/Edit", new() { ["ApplicationId"] = id.ToString(), ["InstitutionName"] = name + " B", ["CouncilId"] = Option(page, "CouncilId") }, $"/Application/Edit/{id}");
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        Assert.Contains(name + " B", await c.GetStringAsync($"/Application/Review/{id}"));
        // Posting id 0 is answered with the update-already-exists message in the returned page.
        r = await AppFixture.PostForm(c, "/Application/Edit", new() { ["ApplicationId"] = "0", ["InstitutionName"] = "x" }, $"/Application/Edit/{id}");
        Assert.Contains(SystemMessages.Message.UpdateAlreadyExist, WebUtility.HtmlDecode(await r.Content.ReadAsStringAsync()));
        // Delete redirects, and the renamed application no longer appears in the list.
        r = await AppFixture.PostForm(c, "/Application/Delete", new() { ["ApplicationId"] = id.ToString() }, $"/Application/Delete/{id}");
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        Assert.DoesNotContain(name + " B", await c.GetStringAsync("/Application/ApplicationList"));
    }

    [Fact]
    public async Task AdminDataQualitySubmitsChangesAndDeletionRequestsOnce()
    {
        var c = await app.SignIn();
        // The name and phone of the first institution are reused for a second one, so the admin
        // duplicate finder has a match to offer.
        var phone = "0772" + U()[..6];
        var (id, name, number) = await NewInstitution(c, null, phone);
        var (dupId, _, _) = await NewInstitution(c, name, phone);
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync("/admin/institution/list")).StatusCode);
        var grid = await Json(await c.GetAsync("/admin/institution/get-institution-list?draw=1&pageNumber=1&pageSize=10&searchTerm=" + number));
        // The admin grid's action links to the duplicate search by id, and that page must list the
        // second institution as an option value.
        Assert.Contains($"find-duplicates-by-id/{id}", grid.GetProperty("data")[0].GetProperty("action").GetString());
        var dups = await c.GetStringAsync($"/admin/institution/find-duplicates-by-id/{id}");
        Assert.Contains($"value=\"{dupId}\"", dups);
        var page = await c.GetStringAsync($"/admin/institution/edit/{id}");
        Assert.Contains(name, page);
        // The admin edit page shows the name but no phone-edit control.
        Assert.DoesNotContain("edit-phone", page);
        // Submitting changes redirects and lists the institution under pending changes. Afterwards
        // the admin edit page for the same id redirects instead of rendering.
        var r = await Post(c, "/admin/institution/submit-changes", new() { ["input"] = JsonSerializer.Serialize(new { InstitutionId = id, InstitutionName = name + " X", RegistrationNumber = number }) });
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        Assert.Contains(name, await c.GetStringAsync("/admin/institution/pending-changes"));
        r = await c.GetAsync($"/admin/institution/edit/{id}");
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        // Two delete requests for the same institution leave a single change request. An id of -1
        // stores none, and its duplicate search redirects back to the list.
        await Post(c, "/admin/institution/request-delete", new() { ["institutionId"] = dupId.ToString(), ["reason"] = "duplicate" });
        await Post(c, "/admin/institution/request-delete", new() { ["institutionId"] = dupId.ToString(), ["reason"] = "again" });
        Assert.Single(await app.Service<IChangeRequestBL>().GetByEntity("Institution", dupId));
        await Post(c, "/admin/institution/request-delete", new() { ["institutionId"] = "-1", ["reason"] = "none" });
        Assert.Empty(await app.Service<IChangeRequestBL>().GetByEntity("Institution", -1));
        Assert.Equal("/admin/institution/list", (await c.GetAsync("/admin/institution/find-duplicates-by-id/-1")).Headers.Location?.OriginalString);
        // The deletion-requests page shows the reason from the first request.
        Assert.Contains("duplicate", await c.GetStringAsync("/admin/institution/deletion-requests"));
    }

    [Fact]
    public async Task AddressChangesAreRequestedAndTheAuditIsShown()
    {
        var c = await app.SignIn();
        var (id, _, _) = await NewInstitution(c);
        var address = Assert.Single(await app.Service<IInstitutionAddressBL>().GetAddress(id));
        // The input keeps the stored city and address type and changes only the first line.
        var input = JsonSerializer.Serialize(new { InstitutionId = id, AddressLine1 = "2 New Street", CityId = address.CityId, AddressTypeId = address.AddressTypeId });
        // With an addressId the post is an update request: the answer still shows the old first
        // line and says a change request was submitted. Without an addressId it is an add request,
        // answered with the address table.
        var r = await Post(c, "/Address/SaveAddress", new() { ["areaId"] = "1", ["addressId"] = address.AddressId.ToString(), ["input"] = input });
        var body = await r.Content.ReadAsStringAsync();
        Assert.Contains("1 Main Road", body);
        Assert.Contains("Change request submitted. The address will be updated once approved.", body);
        r = await Post(c, "/Address/SaveAddress", new() { ["areaId"] = "1", ["input"] = input });
        Assert.Contains("address-table", await r.Content.ReadAsStringAsync());
        // SetStatus on the address is the delete path, so the three posts leave one request of
        // each type, which are compared after sorting.
        await Post(c, "/Address/SetStatus", new() { ["areaId"] = "1", ["input"] = JsonSerializer.Serialize(new { AddressId = address.AddressId, InstitutionId = id }) });
        var types = (await app.Service<IChangeRequestBL>().GetByEntity("Institution", id)).Select(x => x.ChangeType).Order();
        Assert.Equal(new[] { "AddAddress", "DeleteAddress", "UpdateAddress" }, types);
        // The audit view for the address still shows the original first line.
        Assert.Contains("1 Main Road", await c.GetStringAsync($"/Address/GetAddressAudit?addressId={address.AddressId}"));
        // A non-numeric CityId cannot be read into the address, and the answer is success false.
        var j = await Json(await Post(c, "/Address/SaveAddress", new() { ["areaId"] = "1", ["input"] = "{\"CityId\":\"x\"}" }));
        Assert.False(j.GetProperty("success").GetBoolean());
    }

    [Fact]
    public async Task PhonesAreAddedEditedAndRemoved()
    {
        var c = await app.SignIn();
        var (id, _, _) = await NewInstitution(c);
        var edit = $"/Institution/Edit/{id}?flag=0";
        // The edit page carries the signed-in administrator's user name in a hidden updatedBy
        // field.
        Assert.Contains($"name=\"updatedBy\" type=\"hidden\" value=\"{AppFixture.Admin}\"", await c.GetStringAsync(edit));
        // An empty-GUID PhoneId adds a phone. The new row is then found by its number to get the
        // real id for the edit that follows.
        var r = await AppFixture.PostForm(c, "/Institution/UpdatePhone", new() { ["PhoneId"] = Guid.Empty.ToString(), ["InstitutionId"] = id.ToString(), ["CountryId"] = "1", ["Number"] = "0242 111 222" }, edit);
        Assert.True((await Json(r)).GetProperty("success").GetBoolean());
        var phone = (await app.Service<IInstitutionPhoneBL>().GetContactPhones(id)).Single(p => p.Number == "0242 111 222");
        r = await AppFixture.PostForm(c, "/Institution/UpdatePhone", new() { ["PhoneId"] = phone.PhoneId.ToString(), ["InstitutionId"] = id.ToString(), ["CountryId"] = "1", ["Number"] = "0242 333 444" }, edit);
        Assert.True((await Json(r)).GetProperty("success").GetBoolean());
        Assert.Contains("0242 333 444", await c.GetStringAsync($"/Phone/GetPhones?institutionId={id}"));
        // Phone SetStatus answers with HTML that no longer contains the edited number.
        r = await AppFixture.PostForm(c, "/Phone/SetStatus", new() { ["areaId"] = "1", ["input"] = JsonSerializer.Serialize(new { PhoneId = phone.PhoneId, InstitutionId = id }) }, edit);
        Assert.DoesNotContain("0242 333 444", await r.Content.ReadAsStringAsync());
        // A PhoneId matching no phone, sent without a CountryId, gets success false.
        r = await AppFixture.PostForm(c, "/Institution/UpdatePhone", new() { ["PhoneId"] = Guid.NewGuid().ToString(), ["InstitutionId"] = id.ToString(), ["Number"] = "1" }, edit);
        Assert.False((await Json(r)).GetProperty("success").GetBoolean());
    }

    [Fact]
    public async Task EmailsAreAddedEditedAndRemoved()
    {
        var c = await app.SignIn();
        var (id, _, _) = await NewInstitution(c);
        var edit = $"/Institution/Edit/{id}?flag=0";
        var address = $"{U()}@added.local";
        var r = await AppFixture.PostForm(c, "/Email/SaveEmail", new() { ["EmailId"] = Guid.Empty.ToString(), ["InstitutionId"] = id.ToString(), ["EmailTypeId"] = "1", ["EmailAddress"] = address }, edit);
        // Saving with an empty EmailId redirects to the lower-case edit route with the email tab
        // selected.
        Assert.Equal($"/institution/edit/{id}?areaId=0&tabId=institution-email", r.Headers.Location.OriginalString);
        var email = (await app.Service<IInstitutionEmailBL>().GetContactEmails(id)).Single(e => e.EmailAddress == address);
        r = await AppFixture.PostForm(c, "/Institution/UpdateEmail", new() { ["EmailId"] = email.EmailId.ToString(), ["InstitutionId"] = id.ToString(), ["EmailTypeId"] = "1", ["EmailAddress"] = "new" + address }, edit);
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        Assert.Contains("new" + address, await c.GetStringAsync($"/Email/GetEmails?institutionId={id}"));
        // SetStatus receives only the email id in its JSON, and afterwards the list no longer
        // shows the address.
        var j = await Json(await AppFixture.PostForm(c, "/Email/SetStatus", new() { ["areaId"] = "1", ["input"] = JsonSerializer.Serialize(new { EmailId = email.EmailId }) }, edit));
        Assert.True(j.GetProperty("success").GetBoolean());
        Assert.DoesNotContain("new" + address, await c.GetStringAsync($"/Email/GetEmails?institutionId={id}"));
        // An unknown EmailId is answered with a redirect to the plain edit page with flag=0.
        r = await AppFixture.PostForm(c, "/Institution/UpdateEmail", new() { ["EmailId"] = Guid.NewGuid().ToString(), ["InstitutionId"] = id.ToString(), ["EmailAddress"] = "x@y.z" }, edit);
        Assert.Equal($"/institution/edit/{id}?flag=0", r.Headers.Location.OriginalString);
    }

    [Fact]
    public async Task UnitChangesAreRequested()
    {
        var c = await app.SignIn();
        var (id, _, _) = await NewInstitution(c);
        // The unit is saved directly with an empty head object. The returned id feeds GetUnit, the
        // update and SetStatus.
        var unitId = await app.Service<IInstitutionUnitBL>().Save(new InstitutionUnit { InstitutionId = id, UnitName = "Ward A", UnitSubTypeId = 1, CreatedBy = "test", InstitutionUnitHead = new() });
        var edit = $"/Institution/Edit/{id}?flag=0";
        Assert.Contains("Ward A", await c.GetStringAsync(edit));
        var unit = await Json(await c.GetAsync($"/InstitutionUnit/GetUnit?unitId={unitId}"));
        Assert.Equal("Ward A", unit.GetProperty("unit").GetProperty("unitName").GetString());
        var input = JsonSerializer.Serialize(new { InstitutionId = id, UnitName = "Ward B", UnitSubTypeId = 1 });
        // Without a unitId, SaveUnit is an add request, and its answer still shows the stored unit
        // name. With a unitId it is an update request, and SetStatus is the delete request.
        var r = await AppFixture.PostForm(c, "/InstitutionUnit/SaveUnit", new() { ["input"] = input }, edit);
        Assert.Contains("Ward A", await r.Content.ReadAsStringAsync());
        await AppFixture.PostForm(c, "/InstitutionUnit/SaveUnit", new() { ["unitId"] = unitId.ToString(), ["input"] = input }, edit);
        await AppFixture.PostForm(c, "/InstitutionUnit/SetStatus", new() { ["input"] = JsonSerializer.Serialize(new { UnitId = unitId, InstitutionId = id }) }, edit);
        // Unit id -1 matches nothing, and neither this post nor the SaveUnit below adds a request,
        // so exactly three types remain.
        await AppFixture.PostForm(c, "/InstitutionUnit/SetStatus", new() { ["input"] = JsonSerializer.Serialize(new { UnitId = -1, InstitutionId = id }) }, edit);
        Assert.Contains("Unit not found", await (await AppFixture.PostForm(c, "/InstitutionUnit/SaveUnit", new() { ["unitId"] = "-1", ["input"] = input }, edit)).Content.ReadAsStringAsync());
        var types = (await app.Service<IChangeRequestBL>().GetByEntity("Institution", id)).Select(x => x.ChangeType).Order();
        Assert.Equal(new[] { "AddUnit", "DeleteUnit", "UpdateUnit" }, types);
        // The JSON is cut off after the first property name, so parsing fails and the answer
        // carries the generic error message.
        var j = await Json(await AppFixture.PostForm(c, "/InstitutionUnit/SaveUnit", new() { ["input"] = "{\"UnitName\":" }, edit));
        Assert.Equal(SystemMessages.Message.ErrorMessage, j.GetProperty("message").GetString());
    }

    /// <summary>
    /// Saves a practitioner with role 2 linked to the given institution, whose id is passed as a
    /// string. Returns the email, which also serves as the user name.
    /// </summary>
    async Task<string> NewPractitioner(int institutionId)
    {
        var email = $"prac{U()}@test.local";
        Assert.True(await app.Service<IPractitionerBL>().Save(new Practitioner
        {
            FirstName = "Rudo", LastName = U(), ProfessionId = 1, PracticeNumber = "PN" + U(), InstitutionId = institutionId.ToString(), CreatedBy = "test",
            Email = new ContactEmail { EmailAddress = email, EmailTypeId = 1 }, Phone = new ContactPhone(),
            Login = new PersonLogin { UserName = email, Password = "Prac#2026", RoleId = 2 }
        }) > 0);
        return email;
    }

    [Fact]
    public async Task PractitionerSeesOnlyTheirInstitutionsAndIsListedOnIt()
    {
        var c = await app.SignIn();
        var (id, name, _) = await NewInstitution(c);
        await NewInstitution(c);
        // Signed in as that practitioner, the unfiltered grid holds the linked institution alone,
        // even though a second one was just created, and the status list page redirects.
        var prac = await app.SignIn(await NewPractitioner(id), "Prac#2026");
        var grid = await Json(await prac.GetAsync("/Institution/GetInstitutionList?draw=1&pageNumber=1&pageSize=10"));
        Assert.Equal(name, Assert.Single(grid.GetProperty("data").EnumerateArray()).GetProperty("institutionName").GetString());
        Assert.Equal(HttpStatusCode.Redirect, (await prac.GetAsync("/Institution/InstitutionListStatus?status=Registered")).StatusCode);
        Assert.Contains("Rudo", await c.GetStringAsync($"/Institution/GetPractitioners?institutionId={id}"));
    }

    [Fact]
    public async Task PractitionerDataCallsForOtherListsGiveOnlyTheirInstitutions()
    {
        var c = await app.SignIn();
        var (id, name, _) = await NewInstitution(c);
        var (otherId, other, _) = await NewInstitution(c);
        var prac = await app.SignIn(await NewPractitioner(id), "Prac#2026");
        // The other institution's current status is used as the filter and its name as the search
        // term. The practitioner's answer must still leave it out and contain their own
        // institution's name.
        var status = Uri.EscapeDataString((await Get(otherId)).Status.StatusName);
        var grid = await prac.GetStringAsync($"/Institution/GetInstitutionListStatus?status={status}&draw=1&pageNumber=1&pageSize=10&searchTerm={Uri.EscapeDataString(other)}");
        Assert.DoesNotContain(other, grid);
        Assert.Contains(name, grid);
        // The inspection data call redirects for a practitioner.
        Assert.Equal(HttpStatusCode.Redirect, (await prac.GetAsync("/Institution/GetInstitutionInspection?draw=1&start=0&length=10")).StatusCode);
    }

    [Fact]
    public async Task CommentIsListedAndMailedToThePractitioners()
    {
        var c = await app.SignIn();
        var (id, name, _) = await NewInstitution(c);
        var email = await NewPractitioner(id);
        var text = "Visit " + U();
        var edit = $"/Institution/Edit/{id}?flag=0";
        // The comment is posted as JSON input. The answer and the edit page must show its text,
        // and the fixture's captured mail output must include the linked practitioner's address
        // and the text.
        var r = await AppFixture.PostForm(c, "/Comment/SetInstitutionComment", new() { ["input"] = JsonSerializer.Serialize(new { InstitutionId = id, CommentTypeId = 1, Comments = text }) }, edit);
        Assert.Contains(text, await r.Content.ReadAsStringAsync());
        Assert.Contains(text, await c.GetStringAsync(edit));
        Assert.Contains(email, app.Mail.Output);
        Assert.Contains(text, app.Mail.Output);
        // A lone brace cannot be parsed, and the answer is success false.
        var j = await Json(await AppFixture.PostForm(c, "/Comment/SetInstitutionComment", new() { ["input"] = "{" }, edit));
        Assert.False(j.GetProperty("success").GetBoolean());
    }
}
