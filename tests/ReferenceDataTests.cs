/*
 * Runs the add, repeated-add, rename and deactivate cycle for each reference-data controller
 * through signed-in HTTP requests, and adds a few checks on error pages and list-page scripts.
 * Each cycle test passes AddEditDeactivate a callback that builds the form fields for a given
 * name. That helper posts the fields twice, reads the record's id from the list page with IdOf,
 * renames the record and deactivates it. Names get a random suffix so that tests sharing the "app"
 * collection's database never reuse a row.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

[Collection("app")]
public class ReferenceDataTests(AppFixture app)
{
    /// <summary>
    /// Each row gives the controller, its list action, the id and name form fields, and optionally
    /// extra "key=value" pairs the controller needs before it accepts a record, such as a parent
    /// CountryId or a code.
    /// </summary>
    [Theory]
    [InlineData("Country", "CountryList", "CountryId", "CountryName", "CountryCode=ZZ")]
    [InlineData("Province", "ProvinceList", "ProvinceId", "ProvinceName", "CountryId=1")]
    [InlineData("City", "CityList", "CityId", "CityName", "CountryId=1")]
    [InlineData("Council", "CouncilList", "CouncilId", "CouncilName", "CouncilCode=ZZ")]
    [InlineData("Profession", "ProfessionList", "ProfessionId", "ProfessionName")]
    [InlineData("PractitionerStatus", "StateList", "StatusId", "StatusName")]
    [InlineData("RegistrationStatus", "StatusList", "StatusId", "StatusName")]
    [InlineData("InstitutionType", "InstitutionTypeList", "InstitutionTypeId", "InstitutionTypeName")]
    [InlineData("InstitutionSubType", "SubTypeList", "InstitutionSubTypeId", "InstitutionSubTypeName")]
    [InlineData("InstitutionClass", "ClassList", "InstitutionClassId", "InstitutionClassName", "ClassDescription=Z")]
    [InlineData("NatureOfInstitution", "NatureList", "InstitutionNatureId", "NatureOfInstitution")]
    [InlineData("DesignationType", "DesignationList", "DesignationTypeId", "DesignationTypeName")]
    [InlineData("UnitSubType", "UnitSubTypeList", "UnitSubTypeId", "UnitSubTypeName")]
    [InlineData("DocumentCategory", "DocumentCategoryList", "CategoryId", "CategoryName")]
    [InlineData("DocumentType", "DocumentTypeList", "DocumentTypeId", "DocumentTypeName")]
    public Task AddRefusesDuplicateEditsAndDeactivates(string controller, string list, string idField, string nameField, string extra = null) =>
        AddEditDeactivate(app, controller, list, idField, (_, name) => Task.FromResult(Fields(nameField, name, extra)));

    /// <summary>
    /// Fee has no name field, so the random name goes to a fresh UnitSubType instead, and the fee
    /// row is found in its list by that unit's name. The callback runs on every post, so the rename
    /// also creates a second unit with the "b" name.
    /// </summary>
    [Fact]
    public Task FeeAddRefusesDuplicateEditsAndDeactivates() =>
        AddEditDeactivate(app, "Fee", "FeeList", "FeeId", async (client, unit) =>
        {
            // On the repeated add this post is expected to be refused, because IdOf below uses
            // Single and throws if two unit rows contain the name.
            await AppFixture.PostForm(client, "/UnitSubType/Add", new() { ["UnitSubTypeName"] = unit });
            var unitId = IdOf(await client.GetStringAsync("/UnitSubType/UnitSubTypeList"), unit);
            // Category and currency id 1 must exist in the test database.
            return new() { ["CategoryId"] = "1", ["CurrencyId"] = "1", ["UnitSubTypeId"] = unitId };
        });

    /// <summary>
    /// Only the name is blank. CountryId 1 is sent for all three controllers, so the error can only
    /// come from the missing name.
    /// </summary>
    [Theory]
    [InlineData("Country")]
    [InlineData("Province")]
    [InlineData("City")]
    public async Task AddWithoutANameShowsTheErrorMessage(string controller)
    {
        // The name field is built from the controller, e.g. "Province" gives "ProvinceName".
        var response = await AppFixture.PostForm(await app.SignIn(), $"/{controller}/Add", new() { [controller + "Name"] = "", ["CountryId"] = "1" });
        Assert.Contains(SystemMessages.Message.ErrorMessage, WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync()));
    }

    /// <summary>
    /// Adds two fresh names and then tries to rename the second to the first. The refused edit must
    /// show the form again with the country drop-down still filled, shown by the option with value
    /// 1 marked selected.
    /// </summary>
    [Theory]
    [InlineData("Province", "ProvinceList", "ProvinceId")]
    [InlineData("City", "CityList", "CityId")]
    public async Task EditToAnExistingNameShowsTheEditFormWithItsLists(string controller, string list, string idField)
    {
        var client = await app.SignIn();
        string[] names = ["T" + Guid.NewGuid().ToString("N")[..10], "T" + Guid.NewGuid().ToString("N")[..10]];
        foreach (var name in names)
            await AppFixture.PostForm(client, $"/{controller}/Add", new() { [controller + "Name"] = name, ["CountryId"] = "1" });
        var id = IdOf(await client.GetStringAsync($"/{controller}/{list}"), names[1]);
        var response = await AppFixture.PostForm(client, $"/{controller}/Edit/{id}", new() { [idField] = id, [controller + "Name"] = names[0], ["CountryId"] = "1" });
        var page = WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
        Assert.Contains(SystemMessages.Message.UpdateAlreadyExist, page);
        Assert.Matches("<option selected=\"selected\" value=\"1\">", page);
    }

    /// <summary>
    /// Each list page must reference exactly two scripts under /assets/js/, and each must be served
    /// with 200 OK.
    /// </summary>
    [Theory]
    [InlineData("PractitionerStatus/StateList")]
    [InlineData("RegistrationStatus/StatusList")]
    public async Task ListPagesLoadOnlyScriptsTheProjectHolds(string page)
    {
        var client = await app.SignIn();
        // Only src attributes in single quotes are captured, so a script written with double
        // quotes is not counted.
        var scripts = Regex.Matches(await client.GetStringAsync("/" + page), "src='(/assets/js/[^']+)'");
        Assert.Equal(2, scripts.Count);
        foreach (Match script in scripts)
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(script.Groups[1].Value)).StatusCode);
    }

    /// <summary>
    /// Example: nameField "CityName", name "Tabc", extra "CountryId=1" gives {CountryId=1,
    /// CityName=Tabc}, and a null extra gives only the name. A key that repeats, or that is also
    /// nameField, makes ToDictionary throw.
    /// </summary>
    public static Dictionary<string, string> Fields(string nameField, string name, string extra) =>
        (extra ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1])
        .Append(KeyValuePair.Create(nameField, name)).ToDictionary();

    /// <summary>Adds a record, re-adds it (refused), renames it and deactivates it, reading the list after each step.</summary>
    public static async Task AddEditDeactivate(AppFixture app, string controller, string list, string idField, Func<HttpClient, string, Task<Dictionary<string, string>>> fields)
    {
        // A fresh client per cycle keeps each controller's cookies apart.
        var client = await app.SignIn();
        var name = "T" + Guid.NewGuid().ToString("N")[..10];
        // Each call fetches the list again, so it shows the state after the previous step.
        Task<string> List() => client.GetStringAsync($"/{controller}/{list}");

        // A successful add answers with a redirect. fields is called again for the second post so
        // that callbacks with side effects run once per post.
        Assert.Equal(HttpStatusCode.Redirect, (await AppFixture.PostForm(client, $"/{controller}/Add", await fields(client, name))).StatusCode);
        var duplicate = await AppFixture.PostForm(client, $"/{controller}/Add", await fields(client, name));
        Assert.Contains(SystemMessages.Message.AddAlreadyExist, WebUtility.HtmlDecode(await duplicate.Content.ReadAsStringAsync()));

        var id = IdOf(await List(), name);
        // The rename uses name + "b", and the id goes both in the route and in the form's id
        // field.
        var edit = await fields(client, name + "b");
        edit[idField] = id;
        Assert.Equal(HttpStatusCode.Redirect, (await AppFixture.PostForm(client, $"/{controller}/Edit/{id}", edit)).StatusCode);
        // The renamed row must carry the same id, which shows the edit changed the record in place
        // rather than adding a new one.
        Assert.Equal(id, IdOf(await List(), name + "b"));

        var delete = await AppFixture.PostForm(client, $"/{controller}/Delete/{id}", new() { [idField] = id });
        Assert.Equal(HttpStatusCode.Redirect, delete.StatusCode);
        // name is a prefix of name + "b", so this single check also covers the renamed row.
        Assert.DoesNotContain(name, await List());
    }

    /// <summary>The id in the edit link of the list row that shows name.</summary>
    public static string IdOf(string page, string name) =>
        Regex.Match(page.Split("<tr").Single(r => r.Contains(name)), @"edit/(\d+)", RegexOptions.IgnoreCase).Groups[1].Value;
}
