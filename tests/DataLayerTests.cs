/*
 * Each test pulls a business-layer service from the shared app fixture and checks its answers
 * against what it just wrote. Names and numbers are made unique so rows left in the shared
 * database by other runs don't collide.
 */
using TALTETRA;
using Xunit;

/// <summary>
/// The business layer over the real DbHelper and database: a reference-data round trip, the
/// administrator's credentials, and DbHelper's binding of positional, null and named values.
/// </summary>
[Collection("app")]
public class DataLayerTests(AppFixture app)
{
    [Fact]
    public async Task ReferenceDataRoundTripThroughTheBusinessLayer()
    {
        var bl = app.Service<ICountryBL>();
        // Eight hex characters of a GUID keep the name unique across runs.
        var name = "Country " + Guid.NewGuid().ToString("N")[..8];
        var country = new Country { CountryName = name, CountryAlias = null, CountryCode = "ZZ", TelephoneDialCode = "+999", CreatedBy = "test", UpdatedBy = "test", Active = true };

        Assert.True(await bl.Save(country));
        // Saving the same country a second time is refused and answers false.
        Assert.False(await bl.Save(country));

        var saved = (await bl.GetByStatus(true)).Single(c => c.CountryName == name);
        // A null alias comes back null or empty.
        Assert.True(string.IsNullOrEmpty(saved.CountryAlias));
        saved.CountryName = name + " renamed";
        saved.UpdatedBy = "test";
        Assert.True(await bl.Update(saved));
        Assert.Equal(name + " renamed", (await bl.GetById(saved.CountryId)).CountryName);

        saved.Active = false;
        // UpdateStatus with Active false moves the country from the active list to the inactive
        // one.
        Assert.True(await bl.UpdateStatus(saved));
        Assert.DoesNotContain(await bl.GetByStatus(true), c => c.CountryId == saved.CountryId);
        Assert.Contains(await bl.GetByStatus(false), c => c.CountryId == saved.CountryId);
    }

    [Fact]
    public async Task AdministratorCredentialsAreAcceptedAndAWrongPasswordRefused()
    {
        var bl = app.Service<IPersonLoginBL>();
        // Authenticate answers a login object either way: PersonId is positive on success and 0
        // for a wrong password.
        Assert.True((await bl.Authenticate(new PersonLogin { UserName = AppFixture.Admin, Password = AppFixture.AdminPassword })).PersonId > 0);
        Assert.Equal(0, (await bl.Authenticate(new PersonLogin { UserName = AppFixture.Admin, Password = "wrong" })).PersonId);
    }

    [Fact]
    public async Task NamedParametersPageSearchAndSortTheInstitutionList()
    {
        var (first, _, regNo) = await CertificateTests.NewInstitution();
        var (second, _, _) = await CertificateTests.NewInstitution();
        var bl = app.Service<IInstitutionBL>();

        // Page 1 of size 1 holds one row; with an empty search the filtered count equals the
        // total, which includes at least the two new institutions.
        var (page, total, filtered) = await bl.GetByStatusOptimized(true, 1, 1, "", "InstitutionName", "asc");
        Assert.Single(page);
        Assert.True(total >= 2 && filtered == total);
        // Searching by the unique registration number, with no sort column, finds only the first
        // institution and counts 1 match.
        var (found, _, matching) = await bl.GetByStatusOptimized(true, 1, 10, regNo, "", "asc");
        Assert.Equal(first, Assert.Single(found).InstitutionId);
        Assert.Equal(1, matching);
        // The same 500-row page sorted both ways must come back in a different order.
        var ascending = (await bl.GetByStatusOptimized(true, 1, 500, "", "InstitutionName", "asc")).Items.Select(i => i.InstitutionName).ToList();
        var descending = (await bl.GetByStatusOptimized(true, 1, 500, "", "InstitutionName", "desc")).Items.Select(i => i.InstitutionName).ToList();
        Assert.NotEqual(ascending, descending);
        Assert.Contains(await bl.GetByStatus(true), i => i.InstitutionId == second);
    }
}
