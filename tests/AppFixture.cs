using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

/// <summary>
/// The web app as Program builds it, on the test database (scripts/test.sh sets it up) and with
/// mail sent to a sink the fixture starts; one instance for the whole test run.
/// </summary>
public class AppFixture : WebApplicationFactory<Program>
{
    public const string ConStr = "Host=127.0.0.1;Port=5432;Database=alvinex_test;Username=alvinex;Password=alvinex";
    public const string Admin = "admin@localhost", AdminPassword = "Admin#2026";
    public readonly MailSink Mail = new();

    public AppFixture()
    {
        Environment.SetEnvironmentVariable("ConnectionStrings__ConStr", ConStr);
        Environment.SetEnvironmentVariable("MailConfiguration__Port", MailSink.Port.ToString());
    }

    public T Service<T>() => Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    /// <summary>A client signed in through the login page.</summary>
    public async Task<HttpClient> SignIn(string user = Admin, string password = AdminPassword)
    {
        var client = CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        var response = await PostForm(client, "/Account/Login", new() { ["UserName"] = user, ["Password"] = password });
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        return client;
    }

    /// <summary>Posts a form with the anti-forgery token of the page at formUrl (or url).</summary>
    public static async Task<HttpResponseMessage> PostForm(HttpClient client, string url, Dictionary<string, string> fields, string formUrl = null)
    {
        var page = await client.GetStringAsync(formUrl ?? url);
        var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        fields["__RequestVerificationToken"] = token;
        return await client.PostAsync(url, new FormUrlEncodedContent(fields));
    }

    protected override void Dispose(bool disposing)
    {
        Mail.Dispose();
        base.Dispose(disposing);
    }
}

/// <summary>Python's SMTP debugging server on a local port; Output holds what it printed.</summary>
public class MailSink : IDisposable
{
    public const int Port = 2526;
    private readonly Process process;
    private readonly System.Text.StringBuilder output = new();

    public MailSink()
    {
        process = Process.Start(new ProcessStartInfo("python3", $"-u -m smtpd -n -c DebuggingServer 127.0.0.1:{Port}")
        { RedirectStandardOutput = true, RedirectStandardError = true });
        // A thread of its own reads what the sink prints, so a busy thread pool cannot hold it back.
        new Thread(() => { string line; while ((line = process.StandardOutput.ReadLine()) != null) lock (output) output.AppendLine(line); }) { IsBackground = true }.Start();
        process.BeginErrorReadLine();
        for (int i = 0; i < 50; i++)
        {
            try { using var probe = new System.Net.Sockets.TcpClient("127.0.0.1", Port); return; }
            catch (System.Net.Sockets.SocketException) { Thread.Sleep(200); }
        }
    }

    public string Output { get { Thread.Sleep(500); lock (output) return output.ToString(); } }

    public void Dispose()
    {
        try { process.Kill(); } catch { }
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture>
{
}
