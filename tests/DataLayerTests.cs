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
        var name = "Country " + Guid.NewGuid().ToString("N")[..8];
        var country = new Country { CountryName = name, CountryAlias = null, CountryCode = "ZZ", TelephoneDialCode = "+999", CreatedBy = "test", UpdatedBy = "test", Active = true };

        Assert.True(await bl.Save(country));
        Assert.False(await bl.Save(country));

        var saved = (await bl.GetByStatus(true)).Single(c => c.CountryName == name);
        Assert.True(string.IsNullOrEmpty(saved.CountryAlias));
        saved.CountryName = name + " renamed";
        saved.UpdatedBy = "test";
        Assert.True(await bl.Update(saved));
        Assert.Equal(name + " renamed", (await bl.GetById(saved.CountryId)).CountryName);

        saved.Active = false;
        Assert.True(await bl.UpdateStatus(saved));
        Assert.DoesNotContain(await bl.GetByStatus(true), c => c.CountryId == saved.CountryId);
        Assert.Contains(await bl.GetByStatus(false), c => c.CountryId == saved.CountryId);
    }

    [Fact]
    public async Task AdministratorCredentialsAreAcceptedAndAWrongPasswordRefused()
    {
        var bl = app.Service<IPersonLoginBL>();
        Assert.True((await bl.Authenticate(new PersonLogin { UserName = AppFixture.Admin, Password = AppFixture.AdminPassword })).PersonId > 0);
        Assert.Equal(0, (await bl.Authenticate(new PersonLogin { UserName = AppFixture.Admin, Password = "wrong" })).PersonId);
    }

    [Fact]
    public async Task NamedParametersBindByName()
    {
        var (items, total, filtered) = await app.Service<IInstitutionBL>().GetByStatusOptimized(true, 1, 5, "", "", "asc");
        Assert.True(items.Count <= 5);
        Assert.True(total >= filtered);
    }
}
