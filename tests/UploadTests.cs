/*
 * Tests storing, listing, downloading, editing, replacing and deleting documents for institutions
 * and applications through the Upload controller. Add first reads the anti-forgery token from the
 * add page and sends it as __RequestVerificationToken. It then attaches the fields and an optional
 * PDF. Submitted looks for a document-list row whose requirement cell is followed by two "Yes"
 * cells. Tests create fresh institutions or applications and compare redirect locations, list
 * pages, downloaded bytes and direct SQL counts with what they posted.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Xunit;

[Collection("app")]
public class UploadTests(AppFixture app)
{
    /// <summary>
    /// The same bytes are compared with later downloads, which shows that storage returns the file
    /// byte for byte.
    /// </summary>
    static readonly byte[] Pdf = "%PDF-1.4 floor plan"u8.ToArray();

    /// <summary>Posts Upload/Add (or url) as multipart with the add page's anti-forgery token and, when given, a PDF as FormFile.</summary>
    static async Task<HttpResponseMessage> Add(HttpClient client, string formUrl, Dictionary<string, string> fields, byte[] file, string url = "/Upload/Add")
    {
        // The regex expects the name, type and value attributes in that order. If the page renders
        // them differently, the token becomes an empty string.
        var token = Regex.Match(await client.GetStringAsync(formUrl), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        var form = new MultipartFormDataContent { { new StringContent(token), "__RequestVerificationToken" } };
        foreach (var f in fields) form.Add(new StringContent(f.Value), f.Key);
        // The file part is named FormFile, with file name plan.pdf and type application/pdf. With
        // a null file no part is sent, which the missing-file test relies on.
        if (file != null) form.Add(new ByteArrayContent(file) { Headers = { ContentType = new MediaTypeHeaderValue("application/pdf") } }, "FormFile", "plan.pdf");
        return await client.PostAsync(url, form);
    }

    /// <summary>
    /// Example: "&lt;td&gt;Floor Plan&lt;/td&gt; &lt;td&gt;Yes&lt;/td&gt; &lt;td&gt;Yes&lt;/td&gt;"
    /// matches, with any whitespace between the cells. The requirement is placed into the pattern
    /// unescaped.
    /// </summary>
    static bool Submitted(string page, string requirement) => Regex.IsMatch(page, $@"<td>{requirement}</td>\s*<td>Yes</td>\s*<td>Yes</td>");

    [Fact]
    public async Task UploadListDownloadEditAndDeleteAnInstitutionDocument()
    {
        var admin = await app.SignIn();
        // The string AddUser returns is expected later in the mail output, so the upload must send
        // mail involving that user.
        var secretaryGeneral = await AccountJobsTests.AddUser(app, 9);
        var (id, _, _) = await CertificateTests.NewInstitution();
        // These tests expect a document of type 4 to count as the "Floor Plan" requirement. Before
        // the upload it must not show as submitted.
        Assert.False(Submitted(await admin.GetStringAsync($"/Upload/DocumentList/{id}"), "Floor Plan"));

        var added = await Add(admin, $"/Upload/Add/{id}?type=Institution", new()
        {
            ["InstitutionId"] = id.ToString(), ["ApplicationId"] = "0", ["CategoryId"] = "1", ["DocumentTypeId"] = "4", ["DocumentDescription"] = "Ground floor"
        }, Pdf);
        Assert.Equal($"/upload/documentlist/{id}", added.Headers.Location?.OriginalString);
        var list = await admin.GetStringAsync($"/Upload/DocumentList/{id}");
        Assert.True(Submitted(list, "Floor Plan"));
        Assert.Contains(secretaryGeneral, app.Mail.Output);
        // The upload was sent with category 1, so the category 2 compliance view must not show it
        // as submitted.
        Assert.False(Submitted(await admin.GetStringAsync($"/Upload/GetComplianceByCategory?categoryId=2&institutionId={id}"), "Floor Plan"));
        // The document id comes from the first download link on the list.
        var docId = Regex.Match(list, @"downloadfilefromdatabase/(\d+)").Groups[1].Value;
        var file = await admin.GetAsync($"/Upload/DownloadFileFromDatabase/{docId}");
        Assert.Equal("application/pdf", file.Content.Headers.ContentType?.MediaType);
        Assert.Equal(Pdf, await file.Content.ReadAsByteArrayAsync());
        // Id 0 matches no document and must answer 404.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/Upload/DownloadFileFromDatabase/0")).StatusCode);

        // The edit changes only the name and the description, and the download afterwards must
        // still return the original bytes.
        var edit = await AppFixture.PostForm(admin, "/Upload/Edit", new()
        {
            ["DocumentId"] = docId, ["InstitutionId"] = id.ToString(), ["ApplicationId"] = "0", ["CategoryId"] = "1", ["DocumentTypeId"] = "4",
            ["DocumentName"] = "floor-plan-v2", ["DocumentDescription"] = "Ground and first floor", ["DocumentFileType"] = "application/pdf", ["DocumentFileExtension"] = ".pdf"
        }, $"/Upload/Edit/{docId}");
        Assert.Equal($"/upload/documentlist/{id}", edit.Headers.Location?.OriginalString);
        Assert.Contains("Ground and first floor", await admin.GetStringAsync($"/Upload/DocumentList/{id}"));
        Assert.Equal(Pdf, await admin.GetByteArrayAsync($"/Upload/DownloadFileFromDatabase/{docId}"));

        var delete = await AppFixture.PostForm(admin, "/Upload/Delete", new() { ["DocumentId"] = docId, ["InstitutionId"] = id.ToString(), ["ApplicationId"] = "0" }, $"/Upload/Delete/{docId}");
        Assert.Equal($"/upload/documentlist/{id}", delete.Headers.Location?.OriginalString);
        list = await admin.GetStringAsync($"/Upload/DocumentList/{id}");
        // After the delete, the download link is gone and the requirement shows as not submitted
        // again.
        Assert.DoesNotContain($"downloadfilefromdatabase/{docId}", list);
        Assert.False(Submitted(list, "Floor Plan"));
        // Audit rows for Document are keyed here by the institution id and read in AuditLogId
        // order. Exactly "UPLOAD,DELETE" means the edit added no row under this key.
        var audit = await CertificateTests.Sql("SELECT string_agg(Operation, ',' ORDER BY AuditLogId) FROM AuditLog WHERE TableName = 'Document' AND PrimaryKeyValues = $1", id.ToString());
        Assert.Equal("UPLOAD,DELETE", audit[0]);
    }

    [Fact]
    public async Task AnUploadWithoutAFileShowsTheFormAgainAndStoresNothing()
    {
        var admin = await app.SignIn();
        var (id, _, _) = await CertificateTests.NewInstitution();
        // Without a file and without ApplicationId, the answer must be 200 with the add form again
        // rather than a redirect, and no Document row may exist.
        var response = await Add(admin, $"/Upload/Add/{id}?type=Institution", new() { ["InstitutionId"] = id.ToString(), ["CategoryId"] = "1", ["DocumentTypeId"] = "4" }, null);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("action=\"/upload/add\"", await response.Content.ReadAsStringAsync());
        // count(*) comes back as a long, hence 0L.
        Assert.Equal(0L, (await CertificateTests.Sql("SELECT count(*) FROM Document WHERE InstitutionId = $1", id))[0]);
    }

    [Fact]
    public async Task ApplicationDocumentsAreListedUnderTheApplication()
    {
        var admin = await app.SignIn();
        // The application is inserted directly by SQL, and its returned id is cast to int.
        var appId = (int)(await CertificateTests.Sql("INSERT INTO Application(CouncilId, InstitutionName, InstitutionNatureId, ApplicationNatureId, StatusId) VALUES (1, 'Applicant clinic', 1, 1, 1) RETURNING ApplicationId"))[0];
        var added = await Add(admin, $"/Upload/Add/{appId}?type=Application", new()
        {
            ["InstitutionId"] = "0", ["ApplicationId"] = appId.ToString(), ["CategoryId"] = "1", ["DocumentTypeId"] = "1", ["DocumentDescription"] = "Signed application"
        }, Pdf);
        // An application document redirects to the application's document list instead of the
        // institution's.
        Assert.Equal($"/upload/applicationdocumentlist/{appId}", added.Headers.Location?.OriginalString);
        // The closing quote in the expected text makes sure the whole id is matched, so an id of
        // 12 cannot match inside a link for 123.
        Assert.Contains($"/upload/applicationdocumentlist/{appId}'", await admin.GetStringAsync("/Application/ApplicationList"));
        var list = await admin.GetStringAsync($"/Upload/ApplicationDocumentList/{appId}");
        Assert.Contains("Signed application", list);
        var docId = Regex.Match(list, @"downloadfilefromdatabase/(\d+)").Groups[1].Value;
        var edit = await AppFixture.PostForm(admin, "/Upload/Edit", new()
        {
            ["DocumentId"] = docId, ["InstitutionId"] = "0", ["ApplicationId"] = appId.ToString(), ["CategoryId"] = "1", ["DocumentTypeId"] = "1", ["DocumentDescription"] = "Signed application"
        }, $"/Upload/Edit/{docId}");
        Assert.Equal($"/upload/applicationdocumentlist/{appId}", edit.Headers.Location?.OriginalString);
    }

    [Fact]
    public async Task AddWithAnExistingDocumentIdReplacesThatDocumentsFile()
    {
        var admin = await app.SignIn();
        var (id, _, _) = await CertificateTests.NewInstitution();
        var fields = new Dictionary<string, string> { ["InstitutionId"] = id.ToString(), ["ApplicationId"] = "0", ["CategoryId"] = "1", ["DocumentTypeId"] = "4" };
        await Add(admin, $"/Upload/Add/{id}?type=Institution", fields, Pdf);
        var docId = Regex.Match(await admin.GetStringAsync($"/Upload/DocumentList/{id}"), @"downloadfilefromdatabase/(\d+)").Groups[1].Value;
        var second = "%PDF-1.4 second floor"u8.ToArray();
        // new(fields) copies the fields and adds the existing DocumentId. The add must then
        // overwrite that document's file, so the new bytes come back and the count stays 1.
        var replaced = await Add(admin, $"/Upload/Add/{id}?type=Institution", new(fields) { ["DocumentId"] = docId }, second);
        Assert.Equal($"/upload/documentlist/{id}", replaced.Headers.Location?.OriginalString);
        Assert.Equal(second, await admin.GetByteArrayAsync($"/Upload/DownloadFileFromDatabase/{docId}"));
        Assert.Equal(1L, (await CertificateTests.Sql("SELECT count(*) FROM Document WHERE InstitutionId = $1", id))[0]);
    }

    [Fact]
    public async Task UploadStoresTheDocumentUnderItsInstitutionAndSetStatusNeedsTheFormToken()
    {
        var admin = await app.SignIn();
        var (id, _, _) = await CertificateTests.NewInstitution();
        var form = $"/Upload/Add/{id}?type=Institution";
        // Posting to /Upload/Upload answers with a page holding SaveSuccessful instead of a
        // redirect.
        var uploaded = await Add(admin, form, new() { ["InstitutionId"] = id.ToString(), ["CategoryId"] = "1", ["DocumentTypeId"] = "4", ["DocumentDescription"] = "Site plan" }, Pdf, "/Upload/Upload");
        Assert.Contains(SystemMessages.Message.SaveSuccessful, WebUtility.HtmlDecode(await uploaded.Content.ReadAsStringAsync()));
        var list = await admin.GetStringAsync($"/Upload/DocumentList/{id}");
        Assert.True(Submitted(list, "Floor Plan"));
        // The doubled braces print literal braces, so the field holds JSON text such as
        // {"DocumentId":15,"InstitutionId":7}.
        var input = new Dictionary<string, string> { ["input"] = $"{{\"DocumentId\":{Regex.Match(list, @"downloadfilefromdatabase/(\d+)").Groups[1].Value},\"InstitutionId\":{id}}}" };
        // A plain post without the token must be refused with BadRequest and leave the document
        // listed.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsync("/Upload/SetStatus", new FormUrlEncodedContent(input))).StatusCode);
        Assert.Contains("Site plan", await admin.GetStringAsync($"/Upload/DocumentList/{id}"));
        // The same input sent through PostForm, with the add page as its last argument, must give
        // an answer that no longer contains the description.
        Assert.DoesNotContain("Site plan", await (await AppFixture.PostForm(admin, "/Upload/SetStatus", input, form)).Content.ReadAsStringAsync());
    }
}
