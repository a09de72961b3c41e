/*
 * Two sign-in checks: the administrator reaches the dashboard, and a wrong password gets the login
 * page back with its message instead of a redirect.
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

    [Fact]
    public async Task WrongPasswordShowsTheLoginPageAgainWithItsMessage()
    {
        // Redirects stay off, so a 200 here means the login form was shown again rather than
        // passed.
        var client = app.CreateClient(new() { AllowAutoRedirect = false });
        var response = await AppFixture.PostForm(client, "/Account/Login", new() { ["UserName"] = AppFixture.Admin, ["Password"] = "wrong" });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains(SystemMessages.Message.InvalidLoginMessage, WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync()));
    }
}
