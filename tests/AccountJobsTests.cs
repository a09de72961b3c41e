/*
 * Drives the web app end to end over HTTP clients from the shared fixture: signing in, posting
 * forms, reading the fixture's mail sink and checking the returned HTML or JSON. Helpers give
 * every test fresh users, emails and numbers through Unique, so tests don't clash on existing
 * data. Hidden carries a form page's hidden fields into a post, and AddUser creates staff users as
 * the administrator. Some tests set up or read data directly through app services or SQL, then
 * check the result through the pages.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.RegularExpressions;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using TALTETRA;
using Xunit;

/// <summary>
/// Tests in the "app" collection share one AppFixture, which is passed into the primary
/// constructor.
/// </summary>
[Collection("app")]
public class AccountJobsTests(AppFixture app)
{
    /// <summary>
    /// Password given to every user that AddUser creates. The change password theory also starts
    /// from it.
    /// </summary>
    public const string Password = "Start#2026";

    /// <summary>
    /// First ten hex characters of a new GUID, used to keep user names, emails and numbers distinct
    /// between tests and runs.
    /// </summary>
    public static string Unique() => Guid.NewGuid().ToString("N")[..10];

    /// <summary>
    /// Decodes HTML entities, so assertions can match message text as plain characters.
    /// </summary>
    public static async Task<string> Text(HttpResponseMessage response) => WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());

    /// <summary>The hidden inputs of a form page (other than the anti-forgery token), to post back with the visible fields.</summary>
    public static async Task<Dictionary<string, string>> Hidden(HttpClient client, string url, Dictionary<string, string> fields = null)
    {
        var page = await client.GetStringAsync(url);
        // Takes every hidden input except the anti-forgery token, keyed by its name with the
        // decoded value. Two hidden inputs with the same name would make ToDictionary throw.
        var hidden = Regex.Matches(page, "<input[^>]*type=\"hidden\"[^>]*>").Select(m => m.Value).Where(i => !i.Contains("__RequestVerificationToken"))
            .ToDictionary(i => Regex.Match(i, "name=\"([^\"]+)\"").Groups[1].Value, i => WebUtility.HtmlDecode(Regex.Match(i, "value=\"([^\"]*)\"").Groups[1].Value));
        // Caller fields overwrite hidden values of the same name, so a test can replace a field as
        // well as add one.
        foreach (var field in fields ?? new()) hidden[field.Key] = field.Value;
        return hidden;
    }

    /// <summary>Adds a staff user through Profile/Add as the administrator; the user name is also the e-mail address.</summary>
    public static async Task<string> AddUser(AppFixture app, int roleId, string lastName = "Tester")
    {
        // The same unique address serves as both user name and email.
        var user = $"u{Unique()}@test.local";
        var response = await AppFixture.PostForm(await app.SignIn(), "/Profile/Add", new()
        {
            ["FirstName"] = "Test", ["LastName"] = lastName, ["Email.EmailAddress"] = user, ["Email.EmailTypeId"] = "1",
            ["Login.UserName"] = user, ["Login.Password"] = Password, ["Login.RoleId"] = roleId.ToString()
        });
        // Only a redirect counts as a successful add.
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        return user;
    }

    /// <summary>The mail sink's output with quoted-printable soft line breaks and "=3D" undone.</summary>
    private string Mail() => Regex.Replace(app.Mail.Output, "='\\s*b'", "").Replace("=3D", "=");

    [Fact]
    public async Task ForgotPasswordMailsALinkThatMailsANewPasswordThatSignsIn()
    {
        var user = await AddUser(app, 1);
        // Redirects are not followed, so each response is read as the app returned it.
        var client = app.CreateClient(new() { AllowAutoRedirect = false });
        var response = await AppFixture.PostForm(client, "/Account/ForgotPassword", new() { ["UserName"] = user });
        Assert.Contains("The email was sent.", await Text(response));
        // Asking for a reset leaves the old password working until the link is used.
        await app.SignIn(user, Password);
        // Takes the reset link path from the mail after this user's address. Singleline lets .*?
        // cross lines, and it stops at the first matching href.
        var link = Regex.Match(Mail(), $"<{Regex.Escape(user)}>.*?href=\"https?://[^/]+(/account/resetpassword\\?token=[\\w-]+)\"", RegexOptions.Singleline).Groups[1].Value;
        // A made-up token is refused before the real link is tried.
        Assert.Contains("Invalid or expired link provided", await Text(await client.GetAsync("/account/resetpassword?token=abc")));
        // Following the real link sends a second mail instead of showing the password.
        Assert.Contains("The email was sent.", await Text(await client.GetAsync(link)));
        // Picks the new password out of that second mail, then signs in with it.
        var password = Regex.Match(Mail(), $"User name: {Regex.Escape(user)}<br/>New password: (\\w+)").Groups[1].Value;
        Assert.NotEmpty(password);
        await app.SignIn(user, password);
    }

    [Fact]
    public async Task ForgotPasswordForAnUnknownUserSaysItIsNotFound()
    {
        var client = app.CreateClient(new() { AllowAutoRedirect = false });
        // A random name that no user has.
        var response = await AppFixture.PostForm(client, "/Account/ForgotPassword", new() { ["UserName"] = $"nobody{Unique()}" });
        Assert.Contains(SystemMessages.Message.UserNameNotFound, await Text(response));
    }

    [Fact]
    public async Task ChangePasswordThenSignInWithTheNewOne()
    {
        var user = await AddUser(app, 1);
        var client = await app.SignIn(user, Password);
        // Posts the form's hidden fields together with the old, new and confirm passwords.
        var response = await AppFixture.PostForm(client, "/Account/ChangePassword", await Hidden(client, "/Account/ChangePassword", new() { ["OldPassword"] = Password, ["Password"] = "Changed#2026", ["ConfirmPassword"] = "Changed#2026" }));
        Assert.Contains(SystemMessages.Message.PasswordUpdateSuccesful, await Text(response));
        await app.SignIn(user, "Changed#2026");
    }

    [Theory]
    [InlineData("Wrong#2026", "Changed#2026", "Changed#2026", nameof(SystemMessages.Message.PasswordUpdateFailed))]
    [InlineData(Password, "Short1", "Short1", nameof(SystemMessages.Message.MinimumPasswordLengthNotMet))]
    [InlineData(Password, Password, Password, nameof(SystemMessages.Message.PasswordsSame))]
    [InlineData(Password, "Changed#2026", "Other#2026", nameof(SystemMessages.Message.PasswordsNotMatching))]
    public async Task ChangePasswordRefusesWrongOldShortSameOrUnconfirmedPasswords(string old, string password, string confirm, string message)
    {
        var user = await AddUser(app, 1);
        var client = await app.SignIn(user, Password);
        var response = await AppFixture.PostForm(client, "/Account/ChangePassword", await Hidden(client, "/Account/ChangePassword", new() { ["OldPassword"] = old, ["Password"] = password, ["ConfirmPassword"] = confirm }));
        // Each row names a SystemMessages.Message property, and reflection reads its text at run
        // time, because attribute arguments must be constants.
        var expected = (string)typeof(SystemMessages.Message).GetProperty(message).GetValue(null);
        // string.Format puts 8 into a {0} placeholder. Messages without one pass through
        // unchanged.
        Assert.Contains(string.Format(expected, 8), await Text(response));
        // The original password still signs in after each refused change.
        await app.SignIn(user, Password);
    }

    /// <summary>
    /// Folder under the test run's current directory where saved avatars are looked for.
    /// </summary>
    private static readonly string AvatarFolder = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/Data/Avatar");

    private static async Task<HttpResponseMessage> PostAvatar(HttpClient client, int width, int height, bool withFile = true)
    {
        // The page is fetched first for its anti-forgery token and hidden PersonId.
        var page = await client.GetStringAsync("/Account/UploadAvatar");
        Directory.CreateDirectory(AvatarFolder);
        var png = new MemoryStream();
        // A blank PNG of the requested size. Only its dimensions matter here.
        new Image<Rgba32>(width, height).SaveAsPng(png);
        var file = new ByteArrayContent(png.ToArray());
        file.Headers.ContentType = new MediaTypeHeaderValue("image/png");
        var form = new MultipartFormDataContent
        {
            { new StringContent(Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value), "__RequestVerificationToken" },
            { new StringContent(Regex.Match(page, "name=\"PersonId\" type=\"hidden\" value=\"(\\d+)\"").Groups[1].Value), "PersonId" },
        };
        // Leaving the file out triggers the no-photo message.
        if (withFile) form.Add(file, "PostedFile", "me.png");
        return await client.PostAsync("/Account/UploadAvatar", form);
    }

    [Fact]
    public async Task UploadAvatarSavesThePictureAndRefusesAnOversizedOne()
    {
        var user = await AddUser(app, 1);
        var client = await app.SignIn(user, Password);
        Assert.Contains("Please select a photo to upload", await Text(await PostAvatar(client, 20, 20, withFile: false)));
        var saved = await Text(await PostAvatar(client, 20, 20));
        Assert.Contains(SystemMessages.Message.UploadPictureSuccessful, saved);
        Assert.Contains("<li class=\"breadcrumb-item\">Profile Picture</li>", saved);
        Assert.DoesNotContain("href=\"Profile Picture Upload\"", saved);
        // A 2000 by 10 pixel image is refused with the size message.
        Assert.Contains("Your image should not be more than", await Text(await PostAvatar(client, 2000, 10)));
        // The saved path is read back through the service, not from the page.
        var avatar = (await app.Service<IPersonLoginBL>().GetByUsername(new PersonLogin { UserName = user })).Person.AvatarImage;
        // A fresh sign-in shows the new picture on the dashboard.
        Assert.Contains($"<img src=\"{avatar}\"", await (await app.SignIn(user, Password)).GetStringAsync("/Dashboard/Index"));
        Assert.StartsWith("/Data/Avatar/", avatar);
        // Maps the file name from the URL to the folder on disk, checks the file and then deletes
        // it.
        var file = Path.Combine(AvatarFolder, Path.GetFileName(avatar));
        Assert.True(File.Exists(file));
        File.Delete(file);
    }

    [Fact]
    public async Task ChangeEmailSendsALinkThatChangesTheSignInName()
    {
        var user = await AddUser(app, 1);
        var client = await app.SignIn(user, Password);
        var newEmail = $"n{Unique()}@test.local";
        // The confirmation email goes in the field named ConfirmNewPassword.
        var response = await AppFixture.PostForm(client, "/Account/ChangeEmail", await Hidden(client, "/Account/ChangeEmail", new() { ["NewEmail"] = newEmail, ["ConfirmNewPassword"] = newEmail }));
        Assert.Contains("A verification link has been sent", await Text(response));
        // Takes the verification link path from the mail sent to the new address. The token is hex
        // digits and dashes.
        var link = Regex.Match(Mail(), $"to {Regex.Escape(newEmail)}.*?href=\"https?://[^/]+(/practitioner/verify-email-change\\?token=[0-9a-f-]+)\"", RegexOptions.Singleline).Groups[1].Value;
        // A client with no sign-in follows the link, so verification does not need a session.
        Assert.Contains("successfully updated", await Text(await app.CreateClient().GetAsync(link)));
        // The new address is now the sign-in name, still with the old password.
        await app.SignIn(newEmail, Password);
    }

    [Fact]
    public async Task ChangeEmailRefusesAMismatchATakenAddressAndABadToken()
    {
        var user = await AddUser(app, 1);
        var client = await app.SignIn(user, Password);
        var mismatch = await AppFixture.PostForm(client, "/Account/ChangeEmail", await Hidden(client, "/Account/ChangeEmail", new() { ["NewEmail"] = "a@test.local", ["ConfirmNewPassword"] = "b@test.local" }));
        Assert.Contains("Email and confirmation email do not match.", await Text(mismatch));
        // The fixture's administrator address is already taken.
        var taken = await AppFixture.PostForm(client, "/Account/ChangeEmail", await Hidden(client, "/Account/ChangeEmail", new() { ["NewEmail"] = AppFixture.Admin, ["ConfirmNewPassword"] = AppFixture.Admin }));
        Assert.Contains("Email address already exists", await Text(taken));
        // A random GUID is refused as a token.
        Assert.Contains("Invalid token provided", await Text(await client.GetAsync($"/practitioner/verify-email-change?token={Guid.NewGuid()}")));
    }

    [Fact]
    public async Task PractitionerRegistersAndSignsInButNotTwice()
    {
        var client = app.CreateClient(new() { AllowAutoRedirect = false });
        var email = $"p{Unique()}@test.local";
        var fields = new Dictionary<string, string>
        {
            ["FirstName"] = "Pat", ["LastName"] = "Practitioner", ["ProfessionId"] = "1", ["PracticeNumber"] = $"PN{Unique()}",
            ["Email.EmailAddress"] = email, ["Email.EmailTypeId"] = "1", ["Phone.CountryId"] = "1", ["Phone.PhoneTypeId"] = "1",
            ["Phone.Number"] = "0771000000", ["Login.UserName"] = email, ["Login.Password"] = Password, ["Login.RoleId"] = "2"
        };
        // new(fields) copies the dictionary, so both posts send identical fields.
        var response = await AppFixture.PostForm(client, "/Register/Register", new(fields));
        // First registration and the repeat are told apart by their lowercased redirect Location.
        Assert.Equal("/register/success", response.Headers.Location?.OriginalString.ToLower());
        var practitioner = await app.SignIn(email, Password);
        var dashboard = await practitioner.GetStringAsync("/Dashboard/Index");
        Assert.Contains("(Practitioner)", dashboard);
        Assert.Contains("href=\"/Practitioner/PractitionerList\"", dashboard);
        var again = await AppFixture.PostForm(client, "/Register/Register", new(fields));
        Assert.Equal("/register/exist", again.Headers.Location?.OriginalString.ToLower());
    }

    [Fact]
    public async Task AdministratorAddsEditsAndListsStaffUsers()
    {
        var user = await AddUser(app, 17);
        var admin = await app.SignIn();
        var list = await admin.GetStringAsync("/Profile/UserList");
        // Finds the edit id in the row whose third cell is this user. This depends on the list's
        // markup: a link cell, one more cell, then the user name.
        var id = Regex.Match(list, $"/profile/edit/(\\d+)'[^<]*</a></td>\\s*<td>[^<]*</td>\\s*<td>{Regex.Escape(user)}<", RegexOptions.IgnoreCase).Groups[1].Value;
        Assert.NotEmpty(id);
        var renamed = $"Renamed{Unique()}";
        var response = await AppFixture.PostForm(admin, "/Profile/Edit", new() { ["PersonId"] = id, ["FirstName"] = "Test", ["LastName"] = renamed, ["Login.RoleId"] = "1", ["Login.StatusId"] = "1" }, $"/Profile/Edit/{id}");
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Contains(renamed, await admin.GetStringAsync("/Profile/UserList"));
        // Adding the same user name again comes back with the already-exists message.
        var duplicate = await AppFixture.PostForm(admin, "/Profile/Add", new()
        {
            ["FirstName"] = "Test", ["LastName"] = "Again", ["Email.EmailAddress"] = user, ["Email.EmailTypeId"] = "1",
            ["Login.UserName"] = user, ["Login.Password"] = Password, ["Login.RoleId"] = "1"
        });
        Assert.Contains(SystemMessages.Message.AddAlreadyExist, await Text(duplicate));
    }

    [Fact]
    public async Task AFailedUserEditShowsTheEditFormAgain()
    {
        // PersonId 0 matches no person, so the update fails and the page still holds the edit
        // form's action.
        var response = await AppFixture.PostForm(await app.SignIn(), "/Profile/Edit", new() { ["PersonId"] = "0", ["FirstName"] = "Test", ["LastName"] = "Gone", ["Login.RoleId"] = "1", ["Login.StatusId"] = "1" }, "/Profile/Edit/1");
        var page = await Text(response);
        Assert.Contains(SystemMessages.Message.UpdateFailed, page);
        Assert.Contains("action=\"/profile/edit\"", page);
    }

    [Fact]
    public async Task FeeErrorViewIsNotAnAction() =>
        Assert.Equal(HttpStatusCode.NotFound, (await (await app.SignIn()).GetAsync("/Fee/ErrorView?viewName=add")).StatusCode);

    [Fact]
    public async Task SavePhoneLinksANewPhoneToTheInstitutionAndAnswersItsList()
    {
        var admin = await app.SignIn();
        // Only the id of the new institution is used.
        var (id, _, _) = await CertificateTests.NewInstitution();
        // Six unique characters keep the number distinct.
        var number = "0242 " + Unique()[..6];
        var response = await AppFixture.PostForm(admin, "/Phone/SavePhone", new()
        {
            ["PhoneId"] = Guid.Empty.ToString(), ["InstitutionId"] = id.ToString(), ["PhoneTypeId"] = "1", ["CountryId"] = "1", ["Number"] = number, ["Active"] = "true"
        }, $"/Institution/Edit/{id}?flag=0");
        Assert.Contains(number, await Text(response));
        // The new number shows both in the post's answer and in GetPhones.
        Assert.Contains(number, await admin.GetStringAsync($"/Phone/GetPhones?institutionId={id}"));
    }

    [Fact]
    public async Task EmailDeleteAndCommentsTakeOnlyPostsWithTheFormToken()
    {
        var admin = await app.SignIn();
        var (id, _, _) = await CertificateTests.NewInstitution();
        var email = $"desk{Unique()}@clinic.test";
        // Inserts an email and links it to the institution in one statement, with $1 and $2 as
        // parameters. The first value returned is the new EmailId.
        var emailId = (await CertificateTests.Sql("WITH e AS (INSERT INTO ContactEmail(EmailTypeId, EmailAddress, IsPrimary) VALUES (1, $1, true) RETURNING EmailId) INSERT INTO InstitutionEmail(EmailId, InstitutionId) SELECT EmailId, $2 FROM e RETURNING EmailId", email, id))[0].ToString();
        // A GET to Delete is answered 405.
        Assert.Equal(HttpStatusCode.MethodNotAllowed, (await admin.GetAsync($"/Email/Delete?institutionId={id}&id={emailId}")).StatusCode);
        var comment = new Dictionary<string, string> { ["input"] = JsonSerializer.Serialize(new { InstitutionId = id, CommentTypeId = 1, Comments = "Unsigned" }) };
        // A comment posted without the anti-forgery token is answered 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsync("/Comment/SetInstitutionComment", new FormUrlEncodedContent(comment))).StatusCode);
        var edit = $"/Institution/Edit/{id}?flag=0";
        var page = await admin.GetStringAsync(edit);
        Assert.Contains(email, page);
        // Neither refused call changed anything: the email is still there and no comment appears.
        Assert.DoesNotContain("Unsigned", page);
        // The same delete, posted with the form token, removes the email.
        Assert.DoesNotContain(email, await Text(await AppFixture.PostForm(admin, "/Email/Delete", new() { ["institutionId"] = id.ToString(), ["id"] = emailId }, edit)));
    }

    [Fact]
    public async Task UserSeesReadsAndDeletesOnlyTheirOwnNotifications()
    {
        var user = await AddUser(app, 1);
        var client = await app.SignIn(user, Password);
        // Saves a notification straight through the service for this user's person id.
        var personId = (await app.Service<IPersonLoginBL>().GetByUsername(new PersonLogin { UserName = user })).PersonId;
        var subject = $"Subject {Unique()}";
        Assert.True(await app.Service<IUserNotificationBL>().Save(new UserNotification { PersonId = personId, Subject = subject, Message = "Hello there" }));
        var list = await client.GetStringAsync("/UserNotification/NotificationList");
        var id = Regex.Match(list, @"/usernotification/viewnotification/(\d+)", RegexOptions.IgnoreCase).Groups[1].Value;
        Assert.Contains(subject, list);
        // Exactly one unread notification, since the user is new.
        Assert.Equal(1, JsonDocument.Parse(await client.GetStringAsync("/UserNotification/UnreadCount")).RootElement.GetProperty("count").GetInt32());
        // The grid answer echoes draw 3 and lists this notification first.
        var grid = JsonDocument.Parse(await client.GetStringAsync("/UserNotification/GetUserNotificationList?draw=3&pageNumber=1&pageSize=10")).RootElement;
        Assert.Equal(3, grid.GetProperty("draw").GetInt32());
        Assert.Equal(subject, grid.GetProperty("data")[0].GetProperty("subject").GetString());
        Assert.Contains("Hello there", await client.GetStringAsync($"/UserNotification/ViewNotification/{id}"));

        var other = await app.SignIn();
        // Another user asking for it is redirected away.
        Assert.Equal(HttpStatusCode.Redirect, (await other.GetAsync($"/UserNotification/ViewNotification/{id}")).StatusCode);
        // A delete by another user leaves the notification in place.
        await other.PostAsync($"/UserNotification/DeleteNotification/{id}", null);
        Assert.Contains(subject, await client.GetStringAsync("/UserNotification/NotificationList"));
        await client.PostAsync($"/UserNotification/DeleteNotification/{id}", null);
        Assert.DoesNotContain(subject, await client.GetStringAsync("/UserNotification/NotificationList"));
    }

    [Fact]
    public async Task AuditListShowsTheTrailOfARecord()
    {
        var key = Unique();
        // Writes an audit entry directly under a unique key, so the list shows only this trail.
        await app.Service<IAuditLogBL>().CreateAuditLog("ContactPhone", key, new { Number = "0771234567" }, "UPDATE", "auditor@test.local");
        var page = await (await app.SignIn()).GetStringAsync($"/Audit/AuditList?tableName=ContactPhone&primaryKeyValues={key}");
        Assert.Contains("auditor@test.local", page);
        // Changed fields are shown as name: value.
        Assert.Contains("Number: 0771234567", page);
    }

    [Theory]
    [InlineData("RegistrationStatusStatistics")]
    [InlineData("MonthlyRegistrationStatistics")]
    [InlineData("YearlyRegistrationStatistics")]
    [InlineData("InstitutionTypeStatistics")]
    public async Task DashboardChartsAnswerJsonForStaffAndPractitioners(string action)
    {
        // Each chart is checked for the administrator and for a newly added role 2 user. Both must
        // get a JSON array, and the dashboard must carry the matching data-url.
        foreach (var client in new[] { await app.SignIn(), await app.SignIn(await AddUser(app, 2), Password) })
        {
            var json = JsonDocument.Parse(await client.GetStringAsync($"/Dashboard/{action}")).RootElement;
            Assert.Equal(JsonValueKind.Array, json.ValueKind);
            Assert.Contains($"data-url=\"/Dashboard/{action}\"", await client.GetStringAsync("/Dashboard/Index"));
        }
    }
}
