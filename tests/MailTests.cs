/*
 * Tests mail templates and sending: the template forms' add, edit and validation paths,
 * NotifyStaff mailing a role's users, the test page's single send, and an unknown template id
 * being refused by the mail service. Sent mail is checked in the fixture's captured mail output.
 */
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using MailCommunication;
using Xunit;

[Collection("app")]
public class MailTests(AppFixture app)
{
    [Fact]
    public async Task TemplatesAreAddedRefusedTwiceEditedAndDeactivated() =>
        await ReferenceDataTests.AddEditDeactivate(app, "Mail", "MailList", "MailId",
            (_, name) => Task.FromResult(ReferenceDataTests.Fields("MailName", name, "Subject=Hello {0}&Body=Dear {0}")));

    [Fact]
    public async Task AddOrEditWithoutASubjectShowsTheFormWithItsError()
    {
        var client = await app.SignIn();
        foreach (var (url, caption) in new[] { ("/Mail/Add", "Add Mail Template"), ("/Mail/Edit/1", "Edit Mail Template") })
        {
            // Subject is empty and MailName is random, so a failure can only come from the
            // subject, not from a duplicate name.
            var response = await AppFixture.PostForm(client, url, new() { ["MailId"] = "1", ["MailName"] = "S" + Guid.NewGuid().ToString("N")[..10], ["Subject"] = "", ["Body"] = "b" });
            // Decoded first, since the page may HTML-encode characters of the error message and
            // title.
            var page = System.Net.WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
            Assert.Contains(SystemMessages.Message.ErrorMessage, page);
            // The title shows the form was re-rendered for the same action, not redirected.
            Assert.Contains($"<title>{caption}", page);
        }
    }

    [Fact]
    public async Task NotifyStaffMailsTheUsersOfTheRole()
    {
        var client = await app.SignIn();
        var name = "N" + Guid.NewGuid().ToString("N")[..10];
        await AppFixture.PostForm(client, "/Mail/Add", new() { ["MailName"] = name, ["Subject"] = name + " {0}", ["Body"] = "Body {0}" });
        var id = ReferenceDataTests.IdOf(await client.GetStringAsync("/Mail/MailList"), name);

        // mailData fills the template's {0}. Here the subject "{name} {0}" must go out as "{name}
        // staff" to the users of role 1.
        var response = await client.PostAsJsonAsync("/Mail/NotifyStaff", new { roleId = 1, mailId = int.Parse(id), mailData = new[] { "staff" } });
        Assert.Equal("true", await response.Content.ReadAsStringAsync());
        Assert.Contains($"Subject: {name} staff", app.Mail.Output);
    }

    [Fact]
    public async Task TestMailSendsOneMessage()
    {
        // Counts the To headers for the test page's fixed recipient in the captured output, so
        // earlier mail doesn't affect the difference.
        int Sent() => Regex.Matches(app.Mail.Output, "To: \"Jordan Sample\"").Count;
        var before = Sent();
        var answer = await app.CreateClient().GetStringAsync("/Test/Index");
        Assert.StartsWith("Email was sent: True", answer);
        Assert.Equal(before + 1, Sent());
    }

    [Fact]
    public async Task UnknownTemplateIsNotSent()
    {
        // Template id -1 matches no template, so the service must report failure with the
        // EmailNotSent message.
        var response = await app.Service<IMailService>().SendEmail(new MailRequest { MailId = -1, ToEmail = [new() { EmailAddress = "x@localhost", DisplayName = "X" }] });
        Assert.False(response.Success);
        Assert.Equal(SystemMessages.Message.EmailNotSent, response.Message);
    }
}
