/*
 * Calls the public lookup endpoints under /api/common with a client that has no token, and checks
 * each answer against the seeded master data.
 */
using System.Net;
using Xunit;

namespace Selvotec.Tests;

[Collection("app")]
public class CommonTests(AppFixture app)
{
    /// <summary>
    /// The theory runs once per InlineData row, pairing a route with the single key its data object
    /// must have and one seeded entry that must appear in that list.
    /// </summary>
    [Theory]
    [InlineData("countries", "country", "India")]
    [InlineData("ddps", "ddp", "HSBC Ltd - DDP")]
    [InlineData("custodians", "custodian", "Deutsche Bank AG")]
    [InlineData("banks", "bank", "HDFC Bank")]
    [InlineData("prior-associations", "prior_association", "FVCI")]
    public async Task Each_list_endpoint_returns_only_its_seeded_list(string route, string key, string seeded)
    {
        var response = await app.Client().GetAsync("/api/common/" + route);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var data = (await AppFixture.Json(response))["data"].AsObject();
        // Assert.Equal compares the key sequence in order, so any extra key in data fails the
        // test.
        Assert.Equal(new[] { key }, data.Select(pair => pair.Key));
        Assert.Contains(seeded, data[key].ToJsonString());
    }

    [Fact]
    public async Task Masters_without_type_returns_all_eighteen_lists()
    {
        var data = (await AppFixture.Json(await app.Client().GetAsync("/api/common/masters")))["data"].AsObject();

        // With no type filter, the data object holds 18 keyed lists.
        Assert.Equal(18, data.Count);
        Assert.Contains("Ravi Kumar", data["ATS"].ToJsonString());
        Assert.Contains("MAS", data["regulatory_authority"].ToJsonString());
    }

    [Fact]
    public async Task Masters_with_a_type_returns_that_list_alone()
    {
        var data = (await AppFixture.Json(await app.Client().GetAsync("/api/common/masters?type=ddp")))["data"].AsObject();

        Assert.Equal(new[] { "ddp" }, data.Select(pair => pair.Key));
        // The seed data holds exactly three DDP rows.
        Assert.Equal(3, data["ddp"].AsArray().Count);
    }

    [Fact]
    public async Task Masters_with_an_unknown_type_returns_an_empty_set()
    {
        var response = await app.Client().GetAsync("/api/common/masters?type=planets");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // An unknown type is not an error: the answer is 200 with an empty data object.
        Assert.Empty((await AppFixture.Json(response))["data"].AsObject());
    }
}
