/*
 * Tests the admin endpoints end to end against the running app, checking HTTP status codes and
 * then reading the database directly through the fixture's Sql helper. All the classes in the
 * "app" collection share one AppFixture, so they share one database; each test makes its own
 * unique email so that runs do not collide. The admin and DDP reviewer logins use accounts that
 * the database already holds. The applicant login is expected to answer 200.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace Selvotec.Tests;

[Collection("app")]
public class AdminTests(AppFixture app)
{
    [Fact]
    public async Task Admin_lists_registrations_and_a_rejected_one_cannot_log_in()
    {
        string email = AppFixture.UniqueEmail("reject");
        int urId = await app.RegisterVerified(email, "Fund@2024!");
        var admin = app.Client(await app.Login("admin@portal.example", "Admin@123"));

        var list = await AppFixture.Json(await admin.GetAsync("/api/admin/user-registrations"));
        var reject = await admin.PostAsJsonAsync("/api/admin/approve-user", new { UrId = urId, Approve = false });
        // The registration has already been rejected, so a second decision on it is expected to
        // find nothing to act on and answer 404.
        var approveAfter = await admin.PostAsJsonAsync("/api/admin/approve-user", new { UrId = urId, Approve = true });
        var login = await app.Client().PostAsJsonAsync("/api/auth/login", new { EmailID = email, Password = "Fund@2024!" });

        Assert.Contains(email, list["data"].ToJsonString());
        Assert.Equal(HttpStatusCode.OK, reject.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, approveAfter.StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, login.StatusCode);
        // The rejection is stored as the text REJECTED in user_registration.status and is read
        // back by the registration id that RegisterVerified returned.
        Assert.Equal("REJECTED", await app.Sql<string>("SELECT status FROM dbo.user_registration WHERE ur_id = @urId", new { urId }));
    }

    [Fact]
    public async Task A_user_without_the_permission_gets_403()
    {
        // NewApplicant gives an approved, logged-in applicant, so the token is valid (not 401),
        // but it lacks the admin permission, and the request is expected to get 403.
        string token = await app.NewApplicant("noadmin");

        var response = await app.Client(token).GetAsync("/api/admin/user-registrations");

        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
    }

    [Fact]
    public async Task Etoken_returns_the_ats_rows_of_a_ddp_and_404_for_a_ddp_without_any()
    {
        var applicant = app.Client(await app.NewApplicant("etoken"));
        var admin = app.Client(await app.Login("admin@portal.example", "Admin@123"));
        var reviewer = app.Client(await app.Login("ddp1@portal.example", "Ddp@1234"));

        // DDP 1 is expected to have two ATS rows in the loaded data, one of which names Meera
        // Shah, while DDP 3 has none and answers 404.
        var rows = await AppFixture.Json(await admin.GetAsync("/api/admin/etoken?ddp_id=1"));
        var none = await admin.GetAsync("/api/admin/etoken?ddp_id=3");

        Assert.Equal(2, rows["data"]["ats_data"].AsArray().Count);
        Assert.Contains("Meera Shah", rows["data"].ToJsonString());
        Assert.Equal(HttpStatusCode.NotFound, none.StatusCode);
        // The ddp1 reviewer may read only its own DDP: ddp_id=1 gives 200, ddp_id=2 gives 403. A
        // plain applicant gets 403 on any DDP.
        Assert.Equal(HttpStatusCode.OK, (await reviewer.GetAsync("/api/admin/etoken?ddp_id=1")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await reviewer.GetAsync("/api/admin/etoken?ddp_id=2")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await applicant.GetAsync("/api/admin/etoken?ddp_id=1")).StatusCode);
    }

    [Fact]
    public async Task Dashboard_counts_registrations_and_every_call_is_written_to_the_api_log()
    {
        string marker = AppFixture.UniqueEmail("log");
        // A never-registered unique email serves as a marker: the send-otp call is expected to
        // fail with 404, and that row is found in api_log by matching the marker in request_body.
        await app.Client().PostAsJsonAsync("/api/auth/send-otp", new { email_id = marker });
        string token = await app.Login("admin@portal.example", "Admin@123");

        // The dashboard is fetched with no token. Its counts must equal COUNT(*) on the tables at
        // the moment the test reads them.
        var dashboard = await AppFixture.Json(await app.Client().GetAsync("/api/dashboard/GetDashboardData"));

        Assert.Equal(await app.Sql<int>("SELECT COUNT(*) FROM dbo.user_registration"), (int)dashboard["data"]["counts"]["totalRegistrations"]);
        Assert.Equal(await app.Sql<int>("SELECT COUNT(*) FROM dbo.users"), (int)dashboard["data"]["counts"]["totalUsers"]);
        Assert.Equal(404, await app.Sql<int>(
            "SELECT status_code FROM dbo.api_log WHERE request_path = '/api/auth/send-otp' AND request_body LIKE @body",
            new { body = "%" + marker + "%" }));
        // Neither the admin password nor the issued JWT may appear in any logged request or
        // response body.
        Assert.Equal(0, await app.Sql<int>("SELECT COUNT(*) FROM dbo.api_log WHERE request_body LIKE '%Admin@123%' OR response_body LIKE @token",
            new { token = "%" + token + "%" }));
        // The newest logged login request, by log_id, must hold its password masked as "***".
        Assert.Contains("\"password\":\"***\"", await app.Sql<string>(
            "SELECT request_body FROM dbo.api_log WHERE request_path = '/api/auth/login' ORDER BY log_id DESC"));
    }
}
