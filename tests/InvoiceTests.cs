/*
 * Integration tests drive organisations, bank accounts, invoices and Paynow payments through the
 * web app's HTTP endpoints, signing in as different users and checking the pages, JSON grids and
 * mail output that come back. NewInvoice is the shared setup: it files an institution through the
 * business layer, raises an invoice for it through the Invoice/Create form, then finds that
 * invoice's id in the invoice grid. PaynowResult builds the gateway's result form with its SHA-512
 * hash, so the tests can post correctly signed and forged results to the payment-status endpoint.
 * The tests check that the server ignores client-posted prices, refuses mismatched or wrongly
 * signed results, and keeps practitioners to their own invoices.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using TALTETRA;
using TALTETRA.Config;
using TALTETRA.Dto;
using Xunit;

[Collection("app")]
public class InvoiceTests(AppFixture app)
{
    /// <summary>
    /// Returns the first capture group, or an empty string when nothing matches. IgnoreCase lets
    /// lower-case patterns match mixed-case links, and Singleline lets "." cross the line breaks
    /// inside table rows.
    /// </summary>
    private static string Id(string page, string pattern) => Regex.Match(page, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;

    /// <summary>An outstanding invoice for the given institution or a new one, raised through Invoice/Create with a fee that fits every institution.</summary>
    private async Task<(long InvoiceId, string Institution)> NewInvoice(HttpClient admin, int? existingId = null, string existingName = null)
    {
        // Each new institution gets a distinct name, so the grid search below finds only this
        // test's invoice.
        var name = existingName ?? $"Clinic {AccountJobsTests.Unique()}";
        // Skips creating an institution when the caller passes one that already exists, such as
        // one linked to a practitioner.
        var institutionId = existingId ?? await app.Service<IInstitutionBL>().Save(new InstitutionDto
        {
            InstitutionTypeId = 1, DesignationTypeId = 1, CouncilId = 1, StatusId = 1, InstitutionName = name, RegistrationNumber = $"R{AccountJobsTests.Unique()}",
            RegistrationDate = DateTime.Today, CreatedBy = "test", Address = new() { AddressLine1 = "1 Test Road", CityId = 1 },
            Phone = new() { Number = "0771000000" }, Email = new() { EmailAddress = "clinic@test.local" }
        });
        // Takes the first active fee with class and subtype both 0; First throws if no active fee
        // has them.
        var fee = (await app.Service<IFeeBL>().GetByStatus(true)).First(f => f.InstitutionClassId == 0 && f.InstitutionSubTypeId == 0);
        // Checks that the new institution is offered for this fee before the invoice form names it
        // in InstitutionList.
        var institutions = await admin.PostAsync($"/Invoice/GetInstitutions/{fee.FeeId}", null);
        Assert.Contains(name, await institutions.Content.ReadAsStringAsync());
        var response = await AppFixture.PostForm(admin, "/Invoice/Create", new()
        {
            ["OrganisationId"] = "1", ["InvoiceItems[0].FeeId"] = fee.FeeId.ToString(), ["InvoiceItems[0].ItemDescription"] = "Registration fee", ["InstitutionList"] = institutionId.ToString()
        });
        // A successful create answers with a redirect, not a page.
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // Searches by the institution's name with the newest invoice first, so row 0 is the
        // invoice just raised.
        var grid = JsonDocument.Parse(await admin.GetStringAsync($"/Invoice/GetInvoiceList?draw=1&pageNumber=1&pageSize=10&searchTerm={Uri.EscapeDataString(name)}&sortColumn=issuedDate&sortOrder=desc")).RootElement;
        // The invoiceNumber cell holds link markup. The regex pulls the id from its path, so
        // "/Invoice/InvoiceDetail/42" yields 42.
        return (long.Parse(Id(grid.GetProperty("data")[0].GetProperty("invoiceNumber").GetString(), @"invoicedetail/(\d+)")), name);
    }

    private static Dictionary<string, string> PaynowResult(string reference, string status, string key)
    {
        // The paynowreference and amount are fixed. The hash is only checked against the key and
        // these values, not against the invoice's real total.
        var fields = new Dictionary<string, string> { ["reference"] = reference, ["paynowreference"] = "PN123", ["amount"] = "10.00", ["status"] = status };
        // Joins the four values in the order they were added, appends the key, and hashes the
        // UTF-8 bytes with SHA-512, giving upper-case hex. The hash field is added only after
        // this, so it is not part of its own input. Passing a different key produces a result
        // whose hash won't verify.
        fields["hash"] = Convert.ToHexString(SHA512.HashData(Encoding.UTF8.GetBytes(string.Concat(fields.Values) + key)));
        return fields;
    }

    [Fact]
    public async Task AdministratorAddsAndEditsAnOrganisationAndItsAddresses()
    {
        var admin = await app.SignIn();
        var name = $"Org {AccountJobsTests.Unique()}";
        Assert.Equal(HttpStatusCode.Redirect, (await AppFixture.PostForm(admin, "/Organisation/Add", new() { ["OrganisationName"] = name, ["OrganisationCode"] = "BP1", ["EmailAddress"] = "org@test.local" })).StatusCode);
        // The tempered pattern (?:(?!</tr>).)* keeps the match inside one table row, so the id
        // comes from the edit link in the same row as this organisation's name cell.
        var id = Id(await admin.GetStringAsync("/Organisation/OrgList"), $"/organisation/edit/(\\d+)'(?:(?!</tr>).)*<td>{name}</td>");
        // The extra argument is the form's own URL, passed along with the posted fields.
        var edited = await AppFixture.PostForm(admin, "/Organisation/Edit", new() { ["OrganisationId"] = id, ["OrganisationName"] = name + " Ltd", ["TelephoneNumber"] = "0242000000" }, $"/Organisation/Edit/{id}");
        Assert.Equal(HttpStatusCode.Redirect, edited.StatusCode);
        Assert.Contains("0242000000", await admin.GetStringAsync("/Organisation/OrgList"));
        // The edited name now exists, so adding it again must be refused with the duplicate
        // message.
        var duplicate = await AppFixture.PostForm(admin, "/Organisation/Add", new() { ["OrganisationName"] = name + " Ltd" });
        Assert.Contains(SystemMessages.Message.AddAlreadyExist, await AccountJobsTests.Text(duplicate));

        var added = await AppFixture.PostForm(admin, "/Organisation/AddAddress", new() { ["OrganisationId"] = id, ["AddressTypeId"] = "1", ["CityId"] = "1", ["AddressLine1"] = "7 Main Street", ["Active"] = "true" }, $"/Organisation/AddAddress/{id}");
        Assert.Equal(HttpStatusCode.Redirect, added.StatusCode);
        // Address ids are 36-character GUID strings taken from the addId query of the list's
        // links.
        var addressId = Id(await admin.GetStringAsync($"/Organisation/AddressList/{id}"), @"addId=([0-9a-f-]{36})");
        var form = $"/Organisation/EditAddress/{id}?addId={addressId}";
        // Hidden is given the edit form URL and the new values to post; the old street must vanish
        // from the list afterwards.
        var fields = await AccountJobsTests.Hidden(admin, form, new() { ["AddressTypeId"] = "1", ["CityId"] = "1", ["AddressLine1"] = "9 Side Street", ["Active"] = "true" });
        Assert.Equal(HttpStatusCode.Redirect, (await AppFixture.PostForm(admin, "/Organisation/EditAddress", fields, form)).StatusCode);
        var list = await admin.GetStringAsync($"/Organisation/AddressList/{id}");
        Assert.Contains("9 Side Street", list);
        Assert.DoesNotContain("7 Main Street", list);
    }

    [Fact]
    public async Task AdministratorAddsEditsAndDeletesABankAccount()
    {
        var admin = await app.SignIn();
        var number = AccountJobsTests.Unique();
        var fields = new Dictionary<string, string> { ["OrganisationId"] = "1", ["BankId"] = "1", ["AccountTypeId"] = "1", ["AccountName"] = "Registry", ["AccountNumber"] = number, ["BranchName"] = "Main" };
        // new(fields) hands each post its own copy, so later edits to a posted dictionary can't
        // touch fields.
        Assert.Equal(HttpStatusCode.Redirect, (await AppFixture.PostForm(admin, "/BankAccount/Add", new(fields), "/BankAccount/Add/1")).StatusCode);
        // Posting the same account number again must return the duplicate message instead of a
        // second account.
        Assert.Contains(SystemMessages.Message.AddAlreadyExist, await AccountJobsTests.Text(await AppFixture.PostForm(admin, "/BankAccount/Add", new(fields), "/BankAccount/Add/1")));
        // The number cell is matched within the same row as the edit link, as with organisations
        // above.
        var id = Id(await admin.GetStringAsync("/BankAccount/AccountList/1"), $"/bankaccount/edit/(\\d+)\\?orgId=1'(?:(?!</tr>).)*<td>{number}</td>");
        var edit = $"/BankAccount/Edit/{id}?orgId=1";
        // Copies the add fields and overrides the branch, so only the branch name differs from the
        // saved account.
        var edited = new Dictionary<string, string>(fields) { ["BankAccountId"] = id, ["Active"] = "true", ["BranchName"] = "Branch " + number };
        Assert.Equal(HttpStatusCode.Redirect, (await AppFixture.PostForm(admin, "/BankAccount/Edit", edited, edit)).StatusCode);
        Assert.Contains("Branch " + number, await admin.GetStringAsync("/BankAccount/AccountList/1"));
        Assert.Equal(HttpStatusCode.Redirect, (await AppFixture.PostForm(admin, "/BankAccount/Delete", new() { ["BankAccountId"] = id, ["OrganisationId"] = "1" }, $"/BankAccount/Delete/{id}?orgId=1")).StatusCode);
        // After the delete, the account's number must not appear anywhere in the organisation's
        // account list.
        Assert.DoesNotContain(number, await admin.GetStringAsync("/BankAccount/AccountList/1"));
    }

    [Fact]
    public async Task AnInvoiceCreatedByFeeIsListedAndShown()
    {
        var admin = await app.SignIn();
        var (invoiceId, institution) = await NewInvoice(admin);
        var detail = await admin.GetStringAsync($"/Invoice/InvoiceDetail/{invoiceId}");
        Assert.Contains(institution, detail);
        Assert.Contains("Registration fee", detail);
        Assert.Contains("Invoice List", await admin.GetStringAsync("/Invoice/InvoiceList"));
    }

    [Fact]
    public async Task PaynowPaymentStaysOutstandingUntilACorrectlyHashedResultArrives()
    {
        var admin = await app.SignIn();
        var (invoiceId, _) = await NewInvoice(admin);
        // forex=true selects the foreign-currency pay page; the next test uses false.
        var payPage = $"/Invoice/Pay/{invoiceId}?forex=true";
        var response = await AppFixture.PostForm(admin, "/Invoice/Pay", await AccountJobsTests.Hidden(admin, payPage), payPage);
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // The Pay post redirects to the processed page. Its reference query, starting "INV", is
        // what the gateway result must echo back.
        var processed = response.Headers.Location!.PathAndQuery;
        Assert.StartsWith($"/invoice/processed/{invoiceId}?reference=INV", processed);
        // No cookies and no auto-redirect, so the processed and payment-status endpoints are
        // checked without a session, as a gateway callback would arrive.
        var anonymous = app.CreateClient(new() { AllowAutoRedirect = false });
        // Before any gateway result, the invoice must still read as unpaid.
        Assert.Contains("Your payment was not sucessful", await anonymous.GetStringAsync(processed));

        var reference = Id(processed, "reference=([^&]+)");
        var key = app.Service<IAppConfig>().PayNowIntegration.Local.IntegrationKey;
        // Same fields signed with a different key. The server must answer 400 and leave the
        // invoice unpaid.
        var forged = PaynowResult(reference, "Paid", "wrong-key");
        Assert.Equal(HttpStatusCode.BadRequest, (await anonymous.PostAsync($"/invoice/paymentstatus/{invoiceId}", new FormUrlEncodedContent(forged))).StatusCode);
        Assert.Contains("Your payment was not sucessful", await anonymous.GetStringAsync(processed));

        // Only a result hashed with the configured local integration key may mark the invoice
        // paid.
        var paid = await anonymous.PostAsync($"/invoice/paymentstatus/{invoiceId}", new FormUrlEncodedContent(PaynowResult(reference, "Paid", key)));
        Assert.Equal(HttpStatusCode.OK, paid.StatusCode);
        Assert.Contains("Your payment was sucessful", await anonymous.GetStringAsync(processed));
    }

    [Fact]
    public async Task TheGatewayIsAskedForTheInvoicesPriceAndPaysOnlyTheInvoiceItNames()
    {
        var admin = await app.SignIn();
        var (invoiceId, _) = await NewInvoice(admin);
        var payPage = $"/Invoice/Pay/{invoiceId}?forex=false";
        // Records the query the server builds for the gateway when the page's fields are posted
        // unchanged.
        var asked = (await AppFixture.PostForm(admin, "/Invoice/Pay", await AccountJobsTests.Hidden(admin, payPage), payPage)).Headers.Location!.Query;
        // Posting an exchange rate of 0.01 must not change that query, so the amount sent to the
        // gateway is worked out on the server, not from the posted rate.
        var edited = await AppFixture.PostForm(admin, "/Invoice/Pay", await AccountJobsTests.Hidden(admin, payPage, new() { ["ExchangeRate"] = "0.01" }), payPage);
        Assert.Equal(asked, edited.Headers.Location!.Query);

        var (otherId, _) = await NewInvoice(admin);
        var otherNumber = (await app.Service<IInvoiceBL>().GetInvoice(otherId)).InvoiceNumber;
        var anonymous = app.CreateClient(new() { AllowAutoRedirect = false });
        // A correctly signed Paid result that names the other invoice's number.
        var result = PaynowResult(otherNumber, "Paid", app.Service<IAppConfig>().PayNowIntegration.Local.IntegrationKey);
        // Posted to the first invoice's status URL, it must be refused and pay neither invoice.
        Assert.Equal(HttpStatusCode.BadRequest, (await anonymous.PostAsync($"/invoice/paymentstatus/{invoiceId}", new FormUrlEncodedContent(result))).StatusCode);
        Assert.Contains("Your payment was not sucessful", await anonymous.GetStringAsync($"/invoice/processed/{invoiceId}"));
    }

    [Fact]
    public async Task APractitionerSeesAndPaysOnlyOwnInvoicesAndCannotMarkThemPaid()
    {
        var admin = await app.SignIn();
        var user = await AccountJobsTests.AddUser(app, 2);
        // Looks up the new user's PersonId so an institution can be filed under that person.
        var personId = (long)(await CertificateTests.Sql("SELECT PersonId FROM PersonLogin WHERE UserName = $1", user))[0];
        var (institutionId, _, regNo) = await CertificateTests.NewInstitution(personId);
        // The institution's name is built from regNo without its first character, so that text
        // identifies the practitioner's own invoice on the pages below.
        var (ownId, _) = await NewInvoice(admin, institutionId, $"Clinic {regNo[1..]}");
        var (otherId, other) = await NewInvoice(admin);
        var practitioner = await app.SignIn(user, AccountJobsTests.Password);
        Assert.Contains(regNo[1..], await practitioner.GetStringAsync($"/Invoice/InvoiceDetail/{ownId}"));
        Assert.Contains(regNo[1..], await practitioner.GetStringAsync($"/Invoice/Pay/{ownId}?forex=true"));
        // Each page about another practitioner's invoice, whatever its status code, must not
        // reveal that institution's name.
        foreach (var page in new[] { $"/Invoice/InvoiceDetail/{otherId}", $"/Invoice/Pay/{otherId}?forex=true", $"/Invoice/UpdateInvoiceStatus/{otherId}" })
            Assert.DoesNotContain(other, await (await practitioner.GetAsync(page)).Content.ReadAsStringAsync());

        // The practitioner tries to record a payment on the other invoice. The response is not
        // checked; only the invoice's state afterwards counts.
        await AppFixture.PostForm(practitioner, "/Invoice/UpdateInvoiceStatus", new()
        {
            ["InvoiceId"] = otherId.ToString(), ["Institution.InstitutionName"] = other, ["Payment.PaymentTypeId"] = "1", ["PaymentInForex"] = "true", ["TotalIncludingVAT"] = "1"
        }, $"/Invoice/Pay/{ownId}?forex=true");
        // The admin still sees that invoice as unpaid, so the practitioner's post recorded
        // nothing.
        Assert.Contains("Your payment was not sucessful", await admin.GetStringAsync($"/Invoice/Processed/{otherId}"));
    }

    [Fact]
    public async Task FinanceRecordsAManualPaymentOnlyWithTheFiguresItNeeds()
    {
        var (invoiceId, _) = await NewInvoice(await app.SignIn());
        var financeUser = await AccountJobsTests.AddUser(app, 17);
        var finance = await app.SignIn(financeUser, AccountJobsTests.Password);
        var form = $"/Invoice/UpdateInvoiceStatus/{invoiceId}";
        // The first post has PaymentInForex false and an empty ExchangeRate, which must be
        // refused.
        var fields = await AccountJobsTests.Hidden(finance, form, new()
        {
            ["Payment.PaymentTypeId"] = "1", ["Payment.TransactionReferenceNo"] = "EFT-1", ["Payment.DatePaidUtc"] = "2026-01-05", ["PaymentInForex"] = "false", ["ExchangeRate"] = "", ["TotalIncludingVAT"] = "100"
        });
        Assert.Contains("Please provide Exchange Rate for this invoice.", await AccountJobsTests.Text(await AppFixture.PostForm(finance, form, new(fields))));
        // Switching to forex clears the rate requirement, but a total of 0 must be refused next.
        fields["PaymentInForex"] = "true"; fields["TotalIncludingVAT"] = "0";
        Assert.Contains("Amount should be greater than ZERO.", await AccountJobsTests.Text(await AppFixture.PostForm(finance, form, new(fields))));
        fields["TotalIncludingVAT"] = "100";
        // With a positive total, the payment is saved, the invoice reads as paid, and a mail goes
        // to the finance user.
        Assert.Contains(SystemMessages.Message.UpdateSuccessful, await AccountJobsTests.Text(await AppFixture.PostForm(finance, form, new(fields))));
        Assert.Contains("Your payment was sucessful", await finance.GetStringAsync($"/Invoice/Processed/{invoiceId}"));
        Assert.Contains(financeUser, app.Mail.Output);

        var (secondId, _) = await NewInvoice(await app.SignIn());
        var second = $"/Invoice/UpdateInvoiceStatus/{secondId}";
        // A fresh form for a second invoice. Removing the institution name from it must make the
        // update fail with the generic error.
        fields = await AccountJobsTests.Hidden(finance, second, new() { ["Payment.PaymentTypeId"] = "1", ["Payment.DatePaidUtc"] = "2026-01-05", ["PaymentInForex"] = "true", ["TotalIncludingVAT"] = "100" });
        fields.Remove("Institution.InstitutionName");
        Assert.Contains(SystemMessages.Message.ErrorMessage, await AccountJobsTests.Text(await AppFixture.PostForm(finance, second, fields)));
    }
}
