/*
 * Drives the login page through the shared app fixture and checks what signing in yields. The
 * administrator reaches the dashboard, the sign-in cookie persists only when RememberLogin is
 * posted, and a wrong password brings the login page back with its message.
 */
using System.Net;
using Xunit;

[Collection("app")]
public class AccountTests(AppFixture app)
{
    [Fact]
    public async Task AdministratorSignsInAndLandsOnTheDashboard()
    {
        var client = await app.SignIn();
        var dashboard = await client.GetAsync("/Dashboard/Index");
        Assert.Equal(HttpStatusCode.OK, dashboard.StatusCode);
        Assert.Contains("TotalInstitutions", await dashboard.Content.ReadAsStringAsync());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task RememberMeMakesTheCookieOutliveTheBrowserSession(bool remember)
    {
        // Redirects are turned off so the test reads the login response itself, with its
        // Set-Cookie headers, instead of the page it redirects to.
        var client = app.CreateClient(new() { AllowAutoRedirect = false });
        var fields = new Dictionary<string, string> { ["UserName"] = AppFixture.Admin, ["Password"] = AppFixture.AdminPassword };
        if (remember) fields["RememberLogin"] = "true";
        var response = await AppFixture.PostForm(client, "/Account/Login", fields);
        // Single throws unless exactly one Set-Cookie header starts with that cookie name. An
        // expires attribute is what makes a cookie outlive the browser session, so its presence
        // must equal remember.
        Assert.Equal(remember, response.Headers.GetValues("Set-Cookie").Single(c => c.StartsWith("ALVINEX=")).Contains("expires="));
    }

    [Fact]
    public async Task PrivacyPageAnswers() =>
        Assert.Equal(HttpStatusCode.OK, (await (await app.SignIn()).GetAsync("/Home/Privacy")).StatusCode);

    [Fact]
    public async Task WrongPasswordShowsTheLoginPageAgainWithItsMessage()
    {
        var client = app.CreateClient(new() { AllowAutoRedirect = false });
        var response = await AppFixture.PostForm(client, "/Account/Login", new() { ["UserName"] = AppFixture.Admin, ["Password"] = "wrong" });
        // A failed login answers 200 with the form shown again, not a redirect. The message is
        // HTML-encoded in the markup, so the page is decoded before the search.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains(SystemMessages.Message.InvalidLoginMessage, WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync()));
    }
}
