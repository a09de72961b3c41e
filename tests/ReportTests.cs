/*
 * Checks the report pages and the endpoints that generate Excel reports over HTTP. Post sends form
 * fields and parses the JSON answer, whose "success" and "message" properties the assertions read.
 * Link takes the download path from the href inside that message. Tests that write files first
 * seed an institution through CertificateTests and run inside CertificateTests.InContentRoot. They
 * then download each link, open the saved workbook with ClosedXML and delete the file.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using TALTETRA.Config;
using Xunit;

[Collection("app")]
public class ReportTests(AppFixture app)
{
    /// <summary>
    /// The body is parsed as JSON whatever the status code, so a page that isn't JSON makes
    /// JsonDocument.Parse throw.
    /// </summary>
    static async Task<JsonElement> Post(HttpClient c, string url, Dictionary<string, string> f) =>
        JsonDocument.Parse(await (await c.PostAsync(url, new FormUrlEncodedContent(f))).Content.ReadAsStringAsync()).RootElement;

    /// <summary>
    /// Takes the first single-quoted href in the message, or an empty string when there is none.
    /// </summary>
    static string Link(JsonElement response) => Regex.Match(response.GetProperty("message").GetString(), "href='([^']+)'").Groups[1].Value;

    /// <summary>
    /// The form action is the report name in lower case, e.g. "FacilityList" must post to
    /// "/report/facilitylist".
    /// </summary>
    [Theory]
    [InlineData("Compliance")]
    [InlineData("FacilityList")]
    [InlineData("Certificates")]
    [InlineData("Invoices")]
    [InlineData("Documents")]
    [InlineData("Surveys")]
    public async Task EachReportPageShowsItsFilterForm(string report) =>
        Assert.Contains($"action=\"/report/{report.ToLower()}\"", await (await app.SignIn()).GetStringAsync($"/Report/{report}"));

    [Fact]
    public async Task EachReportWritesAWorkbookThatListsTheInstitution()
    {
        var admin = await app.SignIn();
        var (id, _, regNo) = await CertificateTests.NewInstitution();
        // One statement seeds a document, an invoice and a certificate for the new institution
        // ($1), plus a Q4 survey response for the current year on that certificate, so every
        // report below has a row to write for it.
        await CertificateTests.Sql(@"WITH d AS (INSERT INTO Document(InstitutionId, DocumentTypeId, CategoryId, DocumentName, Data) VALUES ($1, 4, 1, 'plan', '\x00') RETURNING 1),
 v AS (INSERT INTO Invoice(InstitutionId, CurrencyId, StatusId, CategoryId, InvoiceNumber) VALUES ($1, 1, 2, 1, 'INV' || $1) RETURNING 1),
 c AS (INSERT INTO Certificate(InstitutionId, CertSerialNumber, CertDateIssued) VALUES ($1, '99997/' || extract(year FROM now()), now()) RETURNING CertificateId)
INSERT INTO SurveyResponse(CertificateId, SurveyYear, SurveyQuarter, HadInspectionThisQuarter) SELECT CertificateId, extract(year FROM now()), 'Q4', true FROM c", id);
        // The year and today filters line up with the now()-based values seeded above, so the date
        // and year filters include the new rows.
        var year = DateTime.Now.Year.ToString();
        var today = DateTime.Today.ToString("yyyy-MM-dd");
        var data = app.Service<IAppConfig>().AppData;
        // Each entry holds the endpoint, the expected file-name prefix and the filter fields. The
        // filters must select the new institution, because every workbook is searched for its
        // registration number.
        var reports = new (string Url, string File, Dictionary<string, string> Fields)[]
        {
            ("Compliance", "Compliance", new() { ["statusId"] = "5" }),
            ("FacilityList", "Facility", new() { ["year"] = year, ["provinceId"] = "1", ["cityId"] = "1", ["institutionTypeId"] = "2", ["statusId"] = "5" }),
            ("Certificates", "Certificates_" + year, new() { ["year"] = year }),
            ("Invoices", "Invoices", new() { ["invoiceDateFrom"] = today, ["invoiceDateTo"] = today, ["categoryId"] = "1", ["statusId"] = "2" }),
            ("Documents", "Documents", new() { ["institutionTypeId"] = "2", ["startDate"] = today, ["pageSize"] = "500" }),
            ("Surveys", "Surveys", new() { ["surveyYear"] = year, ["surveyQuarter"] = "null", ["hadInspectionThisQuarter"] = "true", ["institutionTypeId"] = "2" }),
        };
        await CertificateTests.InContentRoot(app, async () =>
        {
            foreach (var (url, file, fields) in reports)
            {
                var response = await Post(admin, $"/Report/{url}", fields);
                Assert.True(response.GetProperty("success").GetBoolean(), url);
                var link = Link(response);
                // Only the prefix is fixed. The part after the underscore differs between runs, as
                // TwoRunsOfAReportWriteTwoFiles requires.
                Assert.StartsWith($"/{data.RootPath}/{data.ReportFolder}/{file}_", link);
                Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync(link)).StatusCode);
                // The link is mapped back to disk by dropping its leading slash and joining it to
                // GlobalRootFolder.
                var path = Path.Combine(data.GlobalRootFolder, link.TrimStart('/'));
                // The workbook is disposed before File.Delete removes the file.
                using (var workbook = new XLWorkbook(path))
                    Assert.Contains(workbook.Worksheet(1).CellsUsed(), c => c.GetString() == regNo);
                File.Delete(path);
            }
        });
    }

    /// <summary>
    /// Year 1900 has no certificates, so the endpoint must answer success false with the
    /// NoRecordsFound message.
    /// </summary>
    [Fact]
    public async Task AYearWithoutCertificatesHasNoRecords()
    {
        var response = await Post(await app.SignIn(), "/Report/Certificates", new() { ["year"] = "1900" });
        Assert.False(response.GetProperty("success").GetBoolean());
        Assert.Equal(SystemMessages.Message.NoRecordsFound, response.GetProperty("message").GetString());
    }

    /// <summary>
    /// An empty statusId must give success false with the general ErrorMessage.
    /// </summary>
    [Fact]
    public async Task AComplianceReportWithoutAStatusAnswersAnError()
    {
        var response = await Post(await app.SignIn(), "/Report/Compliance", new() { ["statusId"] = "" });
        Assert.False(response.GetProperty("success").GetBoolean());
        Assert.Equal(SystemMessages.Message.ErrorMessage, response.GetProperty("message").GetString());
    }

    [Fact]
    public async Task TwoRunsOfAReportWriteTwoFiles()
    {
        var admin = await app.SignIn();
        // Ensures at least one institution exists for the status filter, so both runs produce a
        // file.
        await CertificateTests.NewInstitution();
        var data = app.Service<IAppConfig>().AppData;
        await CertificateTests.InContentRoot(app, async () =>
        {
            // Two identical requests made back to back must get different links, so the second
            // file does not overwrite the first. Both files are then served and deleted.
            var links = new[] { Link(await Post(admin, "/Report/Compliance", new() { ["statusId"] = "5" })), Link(await Post(admin, "/Report/Compliance", new() { ["statusId"] = "5" })) };
            Assert.NotEqual(links[0], links[1]);
            foreach (var link in links)
            {
                Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync(link)).StatusCode);
                File.Delete(Path.Combine(data.GlobalRootFolder, link.TrimStart('/')));
            }
        });
    }
}
