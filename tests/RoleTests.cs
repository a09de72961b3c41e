/*
 * Tests role administration over HTTP as an administrator. AddRole posts a new role and finds its
 * id on the role list page. The tests add, edit and delete a role, check that a duplicate name is
 * refused, and exercise the security matrix. In that test, a new role starts with no menu checked
 * and its member sees no navigation links; once access to one menu is saved, the tree shows it
 * checked and the member's home page shows its link.
 */
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

[Collection("app")]
public class RoleTests(AppFixture app)
{
    private static async Task<string> AddRole(HttpClient admin, string name)
    {
        var response = await AppFixture.PostForm(admin, "/Role/Add", new() { ["RoleName"] = name, ["RoleDescription"] = "Test role", ["ReadWrite"] = "true" });
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // The pattern takes the digits after "/role/edit/" and a quote, then skips text that does
        // not cross "</tr>" up to a cell holding exactly the name, so the id and name come from
        // the same row; Singleline lets "." span line breaks.
        return Regex.Match(await admin.GetStringAsync("/Role/RoleList"), $"/role/edit/(\\d+)'(?:(?!</tr>).)*<td>{name}</td>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
    }

    [Fact]
    public async Task AdministratorAddsEditsAndDeletesARole()
    {
        var admin = await app.SignIn();
        // The unique suffix keeps roles from separate runs apart, since they share one database.
        var name = $"Role {AccountJobsTests.Unique()}";
        var id = await AddRole(admin, name);
        Assert.NotEmpty(id);
        var edited = await AppFixture.PostForm(admin, "/Role/Edit", new() { ["RoleId"] = id, ["RoleName"] = name + " B", ["RoleDescription"] = "Edited", ["ReadWrite"] = "false", ["Active"] = "true" }, $"/Role/Edit/{id}");
        Assert.Equal(HttpStatusCode.Redirect, edited.StatusCode);
        Assert.Contains(name + " B", await admin.GetStringAsync("/Role/RoleList"));
        var deleted = await AppFixture.PostForm(admin, "/Role/Delete", new() { ["RoleId"] = id }, $"/Role/Delete/{id}");
        Assert.Equal(HttpStatusCode.Redirect, deleted.StatusCode);
        // The original name is a prefix of the edited one, so this also checks that the renamed
        // row is gone.
        Assert.DoesNotContain(name, await admin.GetStringAsync("/Role/RoleList"));
    }

    [Fact]
    public async Task ADuplicateRoleIsRefused()
    {
        var admin = await app.SignIn();
        var name = $"Role {AccountJobsTests.Unique()}";
        await AddRole(admin, name);
        var again = await AppFixture.PostForm(admin, "/Role/Add", new() { ["RoleName"] = name, ["RoleDescription"] = "Again", ["ReadWrite"] = "false" });
        Assert.Contains(SystemMessages.Message.AddAlreadyExist, await AccountJobsTests.Text(again));
    }

    [Fact]
    public async Task SecurityMatrixSavesTheMenusARoleMayOpen()
    {
        var admin = await app.SignIn();
        var id = await AddRole(admin, $"Role {AccountJobsTests.Unique()}");
        var page = await admin.GetStringAsync($"/Role/SecurityMatrix/{id}");
        var tree = JsonDocument.Parse(await admin.GetStringAsync($"/Role/GetRoleSecurity/{id}")).RootElement;
        // A non-empty tree guarantees that tree[0] exists for the lines below.
        Assert.NotEqual(0, tree.GetArrayLength());
        var menuId = tree[0].GetProperty("id").GetInt32();
        Assert.False(tree[0].GetProperty("checked").GetBoolean());
        // The new user gets the new role's id and signs in with the shared test password.
        var member = await app.SignIn(await AccountJobsTests.AddUser(app, int.Parse(id)), AccountJobsTests.Password);
        // With no menus granted, the member's home page must have no navigation link.
        Assert.DoesNotContain("class=\"nav-link\"", await member.GetStringAsync("/Home/Index"));

        // The token is taken from the matrix page's hidden input and sent as a header rather than
        // a form field.
        var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        var request = new HttpRequestMessage(HttpMethod.Post, "/Role/SaveRoleAccess")
        {
            Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["roleId"] = id, ["checkedIds"] = menuId.ToString() })
        };
        request.Headers.Add("RequestVerificationToken", token);
        // The action answers with the literal body "true".
        Assert.Equal("true", await (await admin.SendAsync(request)).Content.ReadAsStringAsync());
        tree = JsonDocument.Parse(await admin.GetStringAsync($"/Role/GetRoleSecurity/{id}")).RootElement;
        // The menu is found by id rather than position, so the check holds whatever order the tree
        // is in.
        Assert.True(tree.EnumerateArray().Single(m => m.GetProperty("id").GetInt32() == menuId).GetProperty("checked").GetBoolean());
        // The member signed in before the save, so this checks that the new access shows without
        // signing in again.
        Assert.Contains($">{tree[0].GetProperty("text").GetString()}</a>", await member.GetStringAsync("/Home/Index"));
    }
}
