/*
 * Exercises certificate printing, reprint authorisation and the practitioner survey over HTTP
 * against the fixture's app, seeding and reading the test database directly through Sql.
 * NewInstitution builds the rows each test needs in one SQL statement. InContentRoot wraps the
 * calls that write PDFs so that relative paths resolve under the content root. All tests share one
 * AppFixture through the "app" collection and their rows persist between tests, so each test works
 * on institutions and users it has just created.
 */
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Npgsql;
using Xunit;

[Collection("app")]
public class CertificateTests(AppFixture app)
{
    /// <summary>Runs one statement on the test database and answers its first row (null when none).</summary>
    public static async Task<object[]> Sql(string sql, params object[] args)
    {
        // Opens a new connection for each call and disposes it at the end. With no explicit
        // transaction, each statement commits on its own, and nothing is rolled back between
        // tests.
        await using var con = new NpgsqlConnection(AppFixture.ConStr);
        await con.OpenAsync();
        await using var cmd = new NpgsqlCommand(sql, con);
        // The parameters have no names, so they bind by position to $1, $2 and so on in the SQL
        // text, in the order of args.
        foreach (var a in args) cmd.Parameters.Add(new NpgsqlParameter { Value = a });
        await using var r = await cmd.ExecuteReaderAsync();
        // Only the first row is read and any others are ignored. A statement that yields no rows,
        // such as an INSERT without RETURNING, answers null.
        if (!await r.ReadAsync()) return null;
        var row = new object[r.FieldCount];
        // GetValues fills the array in column order, so callers index the row by each column's
        // position in their SELECT list. Database nulls arrive as DBNull.Value.
        r.GetValues(row);
        return row;
    }

    /// <summary>An approved (InstitutionApproval) clinic with a physical address in Harare and a practitioner in charge; answers (InstitutionId, PersonId, RegistrationNumber).</summary>
    public static async Task<(int Id, long PersonId, string RegNo)> NewInstitution(long? personId = null)
    {
        // The unique suffix goes into the surname, the practice number, the institution name and
        // the registration number, so these rows do not clash with rows left by earlier tests or
        // runs.
        var s = AccountJobsTests.Unique();
        // Every insert is a data-modifying CTE of one statement, and each takes the ids of earlier
        // ones through RETURNING. With personId null, p inserts a person and pr reuses its id as
        // both PractitionerId and PersonId. With personId 5, the condition $2 IS NULL is false, p
        // inserts nothing, and coalesce gives 5 for both columns. The final SELECT answers the
        // InstitutionId and that PractitionerId.
        var row = await Sql(@"WITH p AS (INSERT INTO Person(FirstName, LastName) SELECT 'Tariro', 'Moyo' || $1 WHERE $2::bigint IS NULL RETURNING PersonId),
 pr AS (INSERT INTO Practitioner(PractitionerId, PersonId, ProfessionId, StatusId, PracticeNumber) SELECT coalesce($2, (SELECT PersonId FROM p)), coalesce($2, (SELECT PersonId FROM p)), 1, 1, 'PN' || $1 RETURNING PractitionerId),
 i AS (INSERT INTO Institution(InstitutionTypeId, CouncilId, StatusId, InstitutionName, RegistrationNumber, RegistrationDate, DesignationTypeId)
   VALUES (2, 1, 5, 'Clinic ' || $1, 'R' || $1, now(), 1) RETURNING InstitutionId),
 a AS (INSERT INTO Address(AddressTypeId, CityId, AddressLine1) VALUES (1, 1, '12 Samora Machel Ave') RETURNING AddressId),
 ia AS (INSERT INTO InstitutionAddress(AddressId, InstitutionId) SELECT AddressId, InstitutionId FROM a, i),
 x AS (INSERT INTO PractitionerInstitution(PractitionerId, InstitutionId, PrimaryContact) SELECT PractitionerId, InstitutionId, true FROM pr, i),
 ap AS (INSERT INTO InstitutionApproval(InstitutionId, StatusId) SELECT InstitutionId, 5 FROM i)
SELECT InstitutionId, (SELECT PractitionerId FROM pr) FROM i", s, (object)personId ?? DBNull.Value);
        // The registration number is rebuilt from the suffix, matching the 'R' prefix the SQL
        // adds, instead of being read back. The casts expect InstitutionId as int and
        // PractitionerId as bigint.
        return ((int)row[0], (long)row[1], "R" + s);
    }

    /// <summary>Runs action with the content root as current directory, as the app runs (certificates and reports are written under it).</summary>
    internal static async Task InContentRoot(AppFixture app, Func<Task> action)
    {
        // The current directory is process-wide, so it is restored in finally even when the action
        // throws or an assert inside it fails.
        var cwd = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(app.Service<IWebHostEnvironment>().ContentRootPath);
        try { await action(); } finally { Directory.SetCurrentDirectory(cwd); }
    }

    /// <summary>
    /// Parses the whole body as JSON. A body that is not JSON throws here, which fails the test.
    /// </summary>
    static async Task<JsonElement> Json(HttpResponseMessage r) => JsonDocument.Parse(await r.Content.ReadAsStringAsync()).RootElement;

    /// <summary>
    /// Posts the fields without fetching an anti-forgery token, unlike AppFixture.PostForm. It is
    /// used for the JSON actions that these tests call directly.
    /// </summary>
    static Task<HttpResponseMessage> Post(HttpClient c, string url, Dictionary<string, string> f) => c.PostAsync(url, new FormUrlEncodedContent(f));

    [Fact]
    public async Task ConditionsThenPrintMakeTheNumberedCertificateAndMailThePractitioners()
    {
        var admin = await app.SignIn();
        var (id, personId, regNo) = await NewInstitution();
        var mail = $"{regNo}@test.local";
        // Gives the new practitioner a primary email. The end of the test expects printing to have
        // sent mail to this address through the sink.
        await Sql("WITH e AS (INSERT INTO ContactEmail(EmailTypeId, EmailAddress, IsPrimary) VALUES (1, $1, true) RETURNING EmailId) INSERT INTO PersonEmail(EmailId, PersonId) SELECT EmailId, $2 FROM e", mail, personId);
        Assert.Contains(regNo, await admin.GetStringAsync("/Certification/CertificationList"));

        // The conditions travel as one serialized JSON object in the single input form field, not
        // as separate fields.
        var conditions = await Post(admin, "/Certification/SetCertificateConditions", new() { ["input"] = JsonSerializer.Serialize(new { InstitutionId = id, Conditions = "Outpatient services only" }) });
        Assert.True((await Json(conditions)).GetProperty("success").GetBoolean());
        Assert.Contains("Outpatient services only", await admin.GetStringAsync($"/Certification/CertificateDetail/{id}"));

        // Assigned inside the lambda, so that the serial read right after Print can be compared
        // afterwards with the serial stored at the end of the test.
        string first = null;
        await InContentRoot(app, async () =>
        {
            var print = await Json(await Post(admin, "/Certification/Print", new() { ["institutionId"] = id.ToString() }));
            // The message of the print answer names the public path of the generated PDF, which is
            // built from the registration number.
            Assert.Contains($"/Certificates/{regNo}.pdf", print.GetProperty("message").GetString());
            first = (string)(await Sql("SELECT CertSerialNumber FROM Certificate WHERE InstitutionId = $1", id))[0];
            var download = await Json(await Post(admin, "/Certification/Download", new() { ["institutionId"] = id.ToString() }));
            Assert.Equal($"/Certificates/{regNo}.pdf", download.GetProperty("actionPath").GetString());
            // The file lands under wwwroot of the content root, which is why this block runs
            // inside InContentRoot. The file is deleted so the run leaves no PDF behind.
            var pdf = Path.Combine("wwwroot", "Certificates", regNo + ".pdf");
            // The first four characters must be the PDF signature.
            Assert.StartsWith("%PDF", File.ReadAllText(pdf)[..4]);
            File.Delete(pdf);
        });
        var cert = await Sql("SELECT c.CertSerialNumber, s.StatusName FROM Certificate c JOIN Institution i ON i.InstitutionId = c.InstitutionId JOIN RegistrationStatus s ON s.StatusId = i.StatusId WHERE c.InstitutionId = $1", id);
        // Doubled braces in the interpolated string leave the regex quantifier {5}. The serial
        // must therefore be five digits, a slash and the current year, for example 00042/ followed
        // by the year.
        Assert.Matches($@"^\d{{5}}/{DateTime.Now.Year}$", (string)cert[0]);
        // Compares the five-digit counters. If the serial read right after Print was 00041, the
        // serial stored at the end must be 00042.
        Assert.Equal(int.Parse(first[..5]) + 1, int.Parse(((string)cert[0])[..5]));
        // The institution's StatusId, resolved through RegistrationStatus, must now name
        // Registered.
        Assert.Equal("Registered", cert[1]);
        // Output waits half a second before reading what the sink printed. The address is searched
        // ignoring case.
        Assert.Contains(mail, app.Mail.Output, StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public async Task ConditionsThatAreNotJsonAnswerAnError()
    {
        // A malformed input string must come back as JSON with success false and the generic error
        // message, not as a server error page.
        var response = await Json(await Post(await app.SignIn(), "/Certification/SetCertificateConditions", new() { ["input"] = "{not json" }));
        Assert.False(response.GetProperty("success").GetBoolean());
        Assert.Equal(SystemMessages.Message.ErrorMessage, response.GetProperty("message").GetString());
    }

    [Fact]
    public async Task AnAuthorisedReprintIsQueuedUntilPrinted()
    {
        var admin = await app.SignIn();
        var (id, _, _) = await NewInstitution();
        // Inserts a certificate directly, so the edit page lists a known serial and issue date
        // that the regex below can find.
        await Sql("INSERT INTO Certificate(InstitutionId, CertSerialNumber, CertDateIssued) VALUES ($1, '99999/2020', '2020-03-04')", id);
        var edit = $"/Institution/Edit/{id}?flag=0";
        // Singleline lets .*? cross line breaks. The match starts at the leftmost
        // authorise-reprint action that reaches this serial and date, and on a new institution
        // with one certificate that action belongs to that row.
        var row = System.Text.RegularExpressions.Regex.Match(await admin.GetStringAsync(edit), "action=\"([^\"]*authorisereprint[^\"]*)\".*?99999/2020</td><td>04 Mar 2020</td>", System.Text.RegularExpressions.RegexOptions.Singleline);
        // The action attribute comes HTML-encoded, for example &amp; between query parameters, so
        // it is decoded before being requested.
        var authorise = System.Net.WebUtility.HtmlDecode(row.Groups[1].Value);
        // A GET to the authorise URL must be answered with 405, so authorising needs a posted
        // form.
        Assert.Equal(HttpStatusCode.MethodNotAllowed, (await admin.GetAsync(authorise)).StatusCode);
        // The authorise URL has no form of its own, so PostForm reads the anti-forgery token from
        // the edit page.
        var authorised = await AppFixture.PostForm(admin, authorise, new(), edit);
        Assert.Equal(HttpStatusCode.Redirect, authorised.StatusCode);
        // The outcome message appears on the page the redirect points to, so that page is fetched
        // and searched.
        Assert.Contains("Certificate has been added to reprint queue", await admin.GetStringAsync(authorised.Headers.Location!.OriginalString));
        var queue = await admin.GetStringAsync("/CertificateReprint/ReprintQueue");
        // The queue markup puts each reprint's id next to its institution's id. An empty group
        // means nothing is queued for this institution.
        var reprintId = System.Text.RegularExpressions.Regex.Match(queue, $"data-id=\"(\\d+)\" data-institution=\"{id}\"").Groups[1].Value;
        Assert.NotEmpty(reprintId);

        var print = await Json(await Post(admin, "/CertificateReprint/PrintCertificate", new() { ["reprintId"] = reprintId }));
        Assert.True(print.GetProperty("success").GetBoolean());
        // Once printed, the reprint must leave the queue.
        Assert.DoesNotContain($"data-institution=\"{id}\"", await admin.GetStringAsync("/CertificateReprint/ReprintQueue"));
    }

    [Fact]
    public async Task AReprintOfAnUnknownCertificateIsNotQueued()
    {
        var admin = await app.SignIn();
        // Counts the reprint rows before and after the post to show that the failed authorisation
        // added none. count(*) arrives as a long.
        var before = (long)(await Sql("SELECT count(*) FROM CertificateReprint"))[0];
        // Zero matches no certificate and no institution. The token is read from the institution
        // add page.
        var response = await AppFixture.PostForm(admin, "/CertificateReprint/AuthoriseReprint/0?institutionId=0", new(), "/Institution/Add");
        Assert.Equal(before, (long)(await Sql("SELECT count(*) FROM CertificateReprint"))[0]);
        // The failure message is shown on the redirect target.
        Assert.Contains("Failed to add certificate to reprint queue", await admin.GetStringAsync(response.Headers.Location!.OriginalString));
    }

    [Fact]
    public async Task APractitionerSeesOwnCertificatesAndAnswersTheSurvey()
    {
        // Makes a new user with AddUser and the argument 2. The next lines put that user's person
        // in charge of a new institution, so the certificate belongs to this user.
        var user = await AccountJobsTests.AddUser(app, 2);
        var personId = (long)(await Sql("SELECT PersonId FROM PersonLogin WHERE UserName = $1", user))[0];
        var (id, _, regNo) = await NewInstitution(personId);
        var certificateId = (int)(await Sql("INSERT INTO Certificate(InstitutionId, CertSerialNumber, CertDateIssued) VALUES ($1, '99998/2020', now()) RETURNING CertificateId", id))[0];
        var practitioner = await app.SignIn(user, AccountJobsTests.Password);
        // The staff certification list redirects this user away, while the practitioner list shows
        // the survey link for the certificate.
        Assert.Equal(HttpStatusCode.Redirect, (await practitioner.GetAsync("/Certification/CertificationList")).StatusCode);
        Assert.Contains($"surveyform?certificateId={certificateId}", await practitioner.GetStringAsync("/Certification/PracCertificationList"));

        var check = $"/Survey/Check?certificateId={certificateId}";
        // Check answers data false before a survey is submitted and true after, as the end of this
        // test asserts.
        Assert.False((await Json(await practitioner.GetAsync(check))).GetProperty("data").GetBoolean());
        // The heading shows the institution name, which NewInstitution builds from the same suffix
        // as the registration number. For example, R123 gives Clinic 123, hence regNo without its
        // first character.
        Assert.Contains($"<h1 class=\"page-header\">Clinic {regNo[1..]}</h1>", await practitioner.GetStringAsync($"/Survey/SurveyForm?certificateId={certificateId}"));
        // The fields bind by name to the survey's properties. The token comes from the survey form
        // page of this certificate.
        var response = await AppFixture.PostForm(practitioner, "/Survey/SubmitFullSurvey", new()
        {
            ["CertificateId"] = certificateId.ToString(), ["IsRegisteredWithTALTETRA"] = "true", ["CommunicationChannels"] = "Email", ["ServiceSpeedRating"] = "4",
            ["InspectionProfessional"] = "true", ["Suggestions"] = "More online services"
        }, $"/Survey/SurveyForm?certificateId={certificateId}");
        Assert.True((await Json(response)).GetProperty("success").GetBoolean());
        var survey = await Sql("SELECT r.CommunicationChannels, r.ServiceSpeedRating, c.SurveyStatus FROM SurveyResponse r JOIN Certificate c ON c.CertificateId = r.CertificateId WHERE r.CertificateId = $1", certificateId);
        // Assert.Equal compares the arrays element by element. The channel must be stored as sent,
        // the rating as the integer 4, and the certificate's SurveyStatus as Completed.
        Assert.Equal(new object[] { "Email", 4, "Completed" }, survey);
        Assert.Contains("Completed", await practitioner.GetStringAsync("/Certification/PracCertificationList"));
        Assert.True((await Json(await practitioner.GetAsync(check))).GetProperty("data").GetBoolean());
        var answer = await Json(await practitioner.GetAsync($"/Survey/GetSurveyResponse?certificateId={certificateId}"));
        Assert.Equal("More online services", answer.GetProperty("data").GetProperty("suggestions").GetString());
        // A second new user, not linked to this certificate, must be refused this certificate's
        // survey answer.
        var other = await app.SignIn(await AccountJobsTests.AddUser(app, 2), AccountJobsTests.Password);
        Assert.False((await Json(await other.GetAsync($"/Survey/GetSurveyResponse?certificateId={certificateId}"))).GetProperty("success").GetBoolean());
    }

    [Fact]
    public async Task APractitionerDownloadsOwnCertificateButCannotPrintOrConditionAnother()
    {
        var user = await AccountJobsTests.AddUser(app, 2);
        // own has this user's person in charge, while other gets a practitioner of its own from
        // NewInstitution.
        var (own, _, regNo) = await NewInstitution((long)(await Sql("SELECT PersonId FROM PersonLogin WHERE UserName = $1", user))[0]);
        var (other, _, _) = await NewInstitution();
        var practitioner = await app.SignIn(user, AccountJobsTests.Password);
        await InContentRoot(app, async () =>
        {
            // Printing another institution's certificate is refused, while downloading one's own
            // succeeds and writes the PDF, which is deleted right after.
            Assert.False((await Json(await Post(practitioner, "/Certification/Print", new() { ["institutionId"] = other.ToString() }))).GetProperty("success").GetBoolean());
            Assert.True((await Json(await Post(practitioner, "/Certification/Download", new() { ["institutionId"] = own.ToString() }))).GetProperty("success").GetBoolean());
            File.Delete(Path.Combine("wwwroot", "Certificates", regNo + ".pdf"));
        });
        var conditions = await Post(practitioner, "/Certification/SetCertificateConditions", new() { ["input"] = JsonSerializer.Serialize(new { InstitutionId = other, Conditions = "None" }) });
        Assert.False((await Json(conditions)).GetProperty("success").GetBoolean());
        // Sql answers null here, so the refused print and the refused conditions left no
        // Certificate row for the other institution.
        Assert.Null(await Sql("SELECT CertificateId FROM Certificate WHERE InstitutionId = $1", other));
    }

    [Theory]
    [InlineData(false, "1", "Unauthorized - Practitioner role required")]
    [InlineData(true, "0", "Certificate ID is required")]
    [InlineData(true, "1", "Certificate not found")]
    public async Task TheSurveyIsRefusedToStaffAndWithoutACertificate(bool practitioner, string certificateId, string message)
    {
        // With practitioner false the administrator signs in. With true, a new user from AddUser
        // with the argument 2 signs in.
        var client = practitioner ? await app.SignIn(await AccountJobsTests.AddUser(app, 2), AccountJobsTests.Password) : await app.SignIn();
        // The token comes from a survey form page. Id 0 must answer that the id is required, and
        // id 1 must answer not found for a new user.
        var response = await AppFixture.PostForm(client, "/Survey/SubmitFullSurvey", new() { ["CertificateId"] = certificateId }, "/Survey/SurveyForm?certificateId=1");
        Assert.Equal(message, (await Json(response)).GetProperty("message").GetString());
    }
}
