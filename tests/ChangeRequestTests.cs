/*
 * Checks the review of change requests on the /sg pages. Requests are filed either straight
 * through IChangeRequestBL or through the institution, address and practitioner endpoints. They
 * are then approved or rejected over HTTP, and the effect is read back from the database or the
 * business layer. Approval applies the proposed change and rejection leaves the entity as it was;
 * both outcomes land in the history pages. Deletion requests have their own routes and lists, and
 * the deletion routes refuse a request of any other kind.
 */
using System.Net;
using TALTETRA;
using TALTETRA.Dto;
using Xunit;

[Collection("app")]
public class ChangeRequestTests(AppFixture app)
{
    /// <summary>
    /// Each call adds a new user with AddUser and the argument 9 and signs it in. Every review in
    /// this class relies on that user being let onto the /sg pages.
    /// </summary>
    async Task<HttpClient> SecretaryGeneral() => await app.SignIn(await AccountJobsTests.AddUser(app, 9), AccountJobsTests.Password);

    /// <summary>
    /// Posts only the comments field, with no anti-forgery token. The tests later find this text in
    /// the history pages and in ReviewComments.
    /// </summary>
    static Task<HttpResponseMessage> Post(HttpClient c, string url, string comments) => c.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> { ["comments"] = comments }));

    /// <summary>
    /// Reads the stored name straight from the database, so effects are judged on data and not on a
    /// page.
    /// </summary>
    static async Task<string> Name(int id) => (string)(await CertificateTests.Sql("SELECT InstitutionName FROM Institution WHERE InstitutionId = $1", id))[0];

    /// <summary>A pending request, as the institution pages submit it, to rename a new institution; answers (InstitutionId, ChangeRequestId, new name).</summary>
    async Task<(int Id, long RequestId, string NewName)> RenameRequest()
    {
        // The request is built and saved in a service scope from the fixture, not over HTTP. A
        // freshly saved request is expected to be Pending, as OnlyTheSecretaryGeneralMayReview
        // checks.
        var (id, _, regNo) = await CertificateTests.NewInstitution();
        var institution = await app.Service<IInstitutionBL>().GetById(id);
        var newName = "Renamed " + AccountJobsTests.Unique();
        var request = new ChangeRequest { EntityType = "Institution", EntityId = id, ChangeType = "Update", ChangeDescription = $"Rename to {newName}", SubmittedBy = "admin@localhost", CreatedBy = "admin@localhost" };
        // The original data is the institution as loaded now. The proposed DTO repeats the type,
        // council, status and designation ids that NewInstitution inserted and changes the name.
        request.SetOriginalData(institution);
        request.SetProposedData(new InstitutionDto
        {
            InstitutionId = id, InstitutionName = newName, RegistrationNumber = regNo, RegistrationDate = institution.RegistrationDate, InstitutionTypeId = 2,
            DesignationTypeId = 1, CouncilId = 1, StatusId = 5
        });
        // Save answers the new ChangeRequestId, which the tests put into the /sg URLs.
        return (id, await app.Service<IChangeRequestBL>().Save(request), newName);
    }

    async Task<(int Id, long RequestId)> DeleteRequest()
    {
        var (id, _, _) = await CertificateTests.NewInstitution();
        // A Delete request carries only original data. It is expected on the pending-deletions
        // page and not in the ordinary list.
        var request = new ChangeRequest { EntityType = "Institution", EntityId = id, ChangeType = "Delete", ChangeDescription = "Duplicate", SubmittedBy = "admin@localhost", CreatedBy = "admin@localhost" };
        request.SetOriginalData(await app.Service<IInstitutionBL>().GetById(id));
        return (id, await app.Service<IChangeRequestBL>().Save(request));
    }

    [Fact]
    public async Task ApprovingARenameAppliesItAndListsItInTheHistory()
    {
        var sg = await SecretaryGeneral();
        var (id, requestId, newName) = await RenameRequest();
        // The details link must appear in the plain list and in a search for the new name, but not
        // in a search that matches nothing.
        Assert.Contains($"details/{requestId}", await sg.GetStringAsync("/sg/change-request"));
        Assert.Contains($"details/{requestId}", await sg.GetStringAsync($"/sg/change-request/filter?search={newName}"));
        Assert.DoesNotContain($"details/{requestId}", await sg.GetStringAsync("/sg/change-request/filter?search=nothing-matches-this"));
        // The page is HTML-decoded, because names are encoded in the markup.
        var details = WebUtility.HtmlDecode(await sg.GetStringAsync($"/sg/change-request/details/{requestId}"));
        // The details table shows each changed field with its current and proposed values.
        Assert.Contains($"<tr><td>Institution Name</td><td>{await Name(id)}</td><td>{newName}</td></tr>", details);

        var approve = await Post(sg, $"/sg/change-request/approve/{requestId}", "Checked");
        // Approving redirects back to the list, where the success message appears on the next
        // load.
        Assert.Equal("/sg/change-request", approve.Headers.Location?.OriginalString);
        Assert.Contains("Change request approved and changes applied successfully.", await sg.GetStringAsync("/sg/change-request"));
        Assert.Equal(newName, await Name(id));
        var history = await sg.GetStringAsync("/sg/change-request/history");
        // Splitting at the Rejected heading keeps the part before it, so the comment must be
        // listed outside the rejections.
        Assert.Contains("Checked", history.Split("<h5>Rejected</h5>")[0]);
    }

    [Fact]
    public async Task ApprovingALinkOfPractitionersLinksThem()
    {
        var (inst, _, _) = await CertificateTests.NewInstitution();
        var (_, practitioner, _) = await CertificateTests.NewInstitution();
        var admin = await app.SignIn();
        // practitioner is the PractitionerId from a second NewInstitution, sent as a string inside
        // the JSON list.
        var filed = await admin.PostAsync("/PractitionerInstitution/SavePractioners", new FormUrlEncodedContent(new Dictionary<string, string> { ["input"] = $"{{\"InstitutionId\":{inst},\"PractitionerList\":[\"{practitioner}\"]}}" }));
        Assert.Contains("true", await filed.Content.ReadAsStringAsync());
        // max takes the newest LinkPractitioners request filed for this institution. The id is
        // passed as a long.
        var requestId = (long)(await CertificateTests.Sql("SELECT max(ChangeRequestId) FROM ChangeRequest WHERE ChangeType = 'LinkPractitioners' AND EntityId = $1", (long)inst))[0];

        var sg = await SecretaryGeneral();
        Assert.Contains("Practitioners To Link", await sg.GetStringAsync($"/sg/change-request/details/{requestId}"));
        await Post(sg, $"/sg/change-request/approve/{requestId}", "Linked");
        Assert.Contains("Change request approved and changes applied successfully.", await sg.GetStringAsync("/sg/change-request"));
        Assert.NotNull(await CertificateTests.Sql("SELECT 1 FROM PractitionerInstitution WHERE InstitutionId = $1 AND PractitionerId = $2", inst, practitioner));
    }

    [Fact]
    public async Task AnApprovedAddressChangeShowsOnTheInstitution()
    {
        var (inst, _, _) = await CertificateTests.NewInstitution();
        var admin = await app.SignIn();
        // NewInstitution inserts one address, so Single both checks that and supplies the city,
        // type and id for the change.
        var address = Assert.Single(await app.Service<IInstitutionAddressBL>().GetAddress(inst));
        var input = System.Text.Json.JsonSerializer.Serialize(new { InstitutionId = inst, AddressLine1 = "7 Approved Street", CityId = address.CityId, AddressTypeId = address.AddressTypeId });
        // With areaId 1 and the existing addressId, the save is expected to file an UpdateAddress
        // request on the Institution entity, which the next line looks up.
        await admin.PostAsync("/Address/SaveAddress", new FormUrlEncodedContent(new Dictionary<string, string> { ["areaId"] = "1", ["addressId"] = address.AddressId.ToString(), ["input"] = input }));
        var requestId = (await app.Service<IChangeRequestBL>().GetByEntity("Institution", inst)).Single(r => r.ChangeType == "UpdateAddress").ChangeRequestId;

        var sg = await SecretaryGeneral();
        Assert.Contains("7 Approved Street", await sg.GetStringAsync($"/sg/change-request/details/{requestId}"));
        await Post(sg, $"/sg/change-request/approve/{requestId}", "Moved");
        // The institution still has a single address, now with the new line, so approval changed
        // the existing address and did not add another.
        Assert.Equal("7 Approved Street", Assert.Single(await app.Service<IInstitutionAddressBL>().GetAddress(inst)).AddressLine1);
    }

    [Fact]
    public async Task ApprovedAddressChangesOfAPractitionerAreSaved()
    {
        var (_, person, _) = await CertificateTests.NewInstitution();
        var admin = await app.SignIn();
        // Files an address change for the person with areaId 2, then approves the newest request
        // on the Practitioner entity. An empty addressId files an addition and a real one files an
        // update.
        async Task Approve(string addressId, string line)
        {
            // person works as PersonId here because, for a new person, NewInstitution makes
            // PractitionerId equal to PersonId.
            var input = System.Text.Json.JsonSerializer.Serialize(new { PersonId = person, AddressLine1 = line, CityId = 1, AddressTypeId = 1 });
            await admin.PostAsync("/Address/SaveAddress", new FormUrlEncodedContent(new Dictionary<string, string> { ["areaId"] = "2", ["addressId"] = addressId, ["input"] = input }));
            var requestId = (await app.Service<IChangeRequestBL>().GetByEntity("Practitioner", person)).Max(r => r.ChangeRequestId);
            var sg = await SecretaryGeneral();
            Assert.Contains(line, await sg.GetStringAsync($"/sg/change-request/details/{requestId}"));
            await Post(sg, $"/sg/change-request/approve/{requestId}", "ok");
        }
        await Approve("", "3 Added Street");
        // The first approval must leave exactly one address, whose id the second change targets.
        var added = Assert.Single(await app.Service<IPersonAddressBL>().GetAddress(person));
        await Approve(added.AddressId.ToString(), "4 Moved Street");
        // Still one address after the second approval, now carrying the new line.
        Assert.Equal("4 Moved Street", Assert.Single(await app.Service<IPersonAddressBL>().GetAddress(person)).AddressLine1);
    }

    [Fact]
    public async Task AnApprovedPractitionerDeletionRemovesThePractitioner()
    {
        var (_, practitioner, _) = await CertificateTests.NewInstitution();
        var admin = await app.SignIn();
        // Files the deletion with a reason. The next line expects exactly one Delete request on
        // the Practitioner entity for this id.
        await admin.PostAsync("/admin/practitioner/request-delete", new FormUrlEncodedContent(new Dictionary<string, string> { ["practitionerId"] = $"{practitioner}", ["reason"] = "Duplicate" }));
        var requestId = (await app.Service<IChangeRequestBL>().GetByEntity("Practitioner", practitioner)).Single(r => r.ChangeType == "Delete").ChangeRequestId;

        var sg = await SecretaryGeneral();
        // Practitioner deletions go through approve-deletion. Afterwards the Practitioner row no
        // longer exists.
        await Post(sg, $"/sg/change-request/approve-deletion/{requestId}", "Duplicate confirmed");
        Assert.Null(await CertificateTests.Sql("SELECT 1 FROM Practitioner WHERE PractitionerId = $1", practitioner));
    }

    [Fact]
    public async Task RejectingLeavesTheInstitutionAsItWas()
    {
        var sg = await SecretaryGeneral();
        var (id, requestId, _) = await RenameRequest();
        var before = await Name(id);
        await Post(sg, $"/sg/change-request/reject/{requestId}", "Not justified");
        Assert.Contains("Change request rejected successfully.", await sg.GetStringAsync("/sg/change-request"));
        Assert.Equal(before, await Name(id));
        // Status and ReviewComments come back as one row, compared element by element.
        Assert.Equal(new object[] { "Rejected", "Not justified" }, await CertificateTests.Sql("SELECT Status, ReviewComments FROM ChangeRequest WHERE ChangeRequestId = $1", requestId));
        // Index 1 of the split is the part after the Rejected heading, where this rejection must
        // be listed.
        Assert.Contains("Not justified", (await sg.GetStringAsync("/sg/change-request/history")).Split("<h5>Rejected</h5>")[1]);
    }

    [Fact]
    public async Task OnlyTheSecretaryGeneralMayReview()
    {
        var admin = await app.SignIn();
        var (id, requestId, _) = await RenameRequest();
        var before = await Name(id);
        // An administrator is redirected to the dashboard both when listing and when approving.
        // The request then stays Pending and the name stays unchanged.
        Assert.Equal("/Dashboard", (await admin.GetAsync("/sg/change-request")).Headers.Location?.OriginalString);
        Assert.Equal("/Dashboard", (await Post(admin, $"/sg/change-request/approve/{requestId}", "x")).Headers.Location?.OriginalString);
        Assert.Equal("Pending", (await CertificateTests.Sql("SELECT Status FROM ChangeRequest WHERE ChangeRequestId = $1", requestId))[0]);
        Assert.Equal(before, await Name(id));
    }

    [Fact]
    public async Task UnknownOrWrongKindOfRequestsAreRefused()
    {
        var sg = await SecretaryGeneral();
        // Id 0 matches no request. Approve reports failure, and details redirects to the list with
        // a not-found message.
        await Post(sg, "/sg/change-request/approve/0", "x");
        Assert.Contains("Failed to approve change request.", await sg.GetStringAsync("/sg/change-request"));
        Assert.Equal("/sg/change-request", (await sg.GetAsync("/sg/change-request/details/0")).Headers.Location?.OriginalString);
        Assert.Contains("Change request not found.", await sg.GetStringAsync("/sg/change-request"));
        var (_, requestId, _) = await RenameRequest();
        // A rename is not a deletion, so the deletion details route redirects to the pending list.
        // Approve-deletion then refuses it and leaves its status Pending.
        Assert.Equal("/sg/change-request/pending-deletions", (await sg.GetAsync($"/sg/change-request/deletion-details/{requestId}")).Headers.Location?.OriginalString);
        await Post(sg, $"/sg/change-request/approve-deletion/{requestId}", "x");
        Assert.Contains("This is not a deletion request.", await sg.GetStringAsync("/sg/change-request/pending-deletions"));
        Assert.Equal("Pending", (await CertificateTests.Sql("SELECT Status FROM ChangeRequest WHERE ChangeRequestId = $1", requestId))[0]);
    }

    [Fact]
    public async Task AnApprovedDeletionDeactivatesTheInstitutionAndARejectedOneLeavesIt()
    {
        var sg = await SecretaryGeneral();
        var (deleted, deleteId) = await DeleteRequest();
        var (kept, keepId) = await DeleteRequest();
        var pending = await sg.GetStringAsync("/sg/change-request/pending-deletions");
        Assert.Contains($"deletion-details/{deleteId}", pending);
        // The trailing quote ends the href, so that with deleteId 12 a link to details/123 cannot
        // match. The deletion request must be absent from the ordinary list.
        Assert.DoesNotContain($"details/{deleteId}\"", await sg.GetStringAsync("/sg/change-request"));
        Assert.Contains(await Name(deleted), await sg.GetStringAsync($"/sg/change-request/deletion-details/{deleteId}"));

        await Post(sg, $"/sg/change-request/approve-deletion/{deleteId}", "Duplicate confirmed");
        Assert.Contains("Institution deleted successfully.", await sg.GetStringAsync("/sg/change-request/pending-deletions"));
        await Post(sg, $"/sg/change-request/reject-deletion/{keepId}", "Not a duplicate");
        Assert.Contains("Deletion request rejected successfully.", await sg.GetStringAsync("/sg/change-request/pending-deletions"));
        // The approved deletion sets Active to false while the row remains, and the rejected one
        // keeps Active true.
        Assert.Equal(false, (await CertificateTests.Sql("SELECT Active FROM Institution WHERE InstitutionId = $1", deleted))[0]);
        Assert.Equal(true, (await CertificateTests.Sql("SELECT Active FROM Institution WHERE InstitutionId = $1", kept))[0]);
        // The deletion history must hold the comments of both the approval and the rejection.
        var history = await sg.GetStringAsync("/sg/change-request/deletion-history");
        Assert.Contains("Duplicate confirmed", history);
        Assert.Contains("Not a duplicate", history);
    }
}
