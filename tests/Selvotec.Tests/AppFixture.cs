/*
 * Starts the whole app once for a test collection: a fresh MariaDB run by db/start.sh in a temp
 * folder, an SMTP sink writing each mail as an .eml file, and the real ASP.NET app in a
 * WebApplicationFactory. The database port and the SMTP port reach the app through environment
 * variables set before the factory is built. Helpers then chain HTTP calls to register, verify by
 * the mailed OTP, approve and log in a user, and they read the database directly through the
 * SqlClient stub with Dapper. Dispose stops the app, the sink and the MariaDB process, in that
 * order.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Dapper;
using Microsoft.AspNetCore.Mvc.Testing;
using SmtpSink;
using Xunit;

namespace Selvotec.Tests;

/// <summary>
/// The real app on a throwaway MariaDB loaded from db/ (db/start.sh) with the SMTP sink catching its mail.
/// </summary>
public sealed class AppFixture : IDisposable
{
    public static readonly string Root = FindRoot();
    /// <summary>
    /// The folder names carry the process id, so two test processes running at the same time get
    /// separate database and mail folders.
    /// </summary>
    private readonly string _dbFolder = Path.Combine(Path.GetTempPath(), $"selvotec-test-db-{Environment.ProcessId}");
    public string MailFolder { get; } = Path.Combine(Path.GetTempPath(), $"selvotec-test-mail-{Environment.ProcessId}");
    public string ConnectionString { get; }
    internal WebApplicationFactory<Program> Factory { get; }
    private readonly SmtpSinkServer _smtp;
    /// <summary>
    /// The counter is static and only changed with Interlocked, so UniqueEmail gives distinct
    /// prefixes across threads and test classes.
    /// </summary>
    private static int _counter;

    public AppFixture()
    {
        int dbPort = FreePort(), smtpPort = FreePort();
        // start.sh gets the data folder and the chosen port. It must finish before the connection
        // string is used, because the fixture waits for it and throws on a nonzero exit code.
        var start = Process.Start(new ProcessStartInfo("bash", $"\"{Root}/db/start.sh\" \"{_dbFolder}\" {dbPort}")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true
        });
        // Both outputs are read in full before WaitForExit, so the exception on failure can carry
        // the script's whole output.
        string log = start.StandardOutput.ReadToEnd() + start.StandardError.ReadToEnd();
        start.WaitForExit();
        if (start.ExitCode != 0) throw new InvalidOperationException("db/start.sh failed: " + log);

        _smtp = new SmtpSinkServer(smtpPort, MailFolder);
        // Allow User Variables is a MySqlConnector option that lets SQL text hold @names that no
        // parameter fills, instead of failing.
        ConnectionString = $"Server=127.0.0.1;Port={dbPort};Database=dbo;User ID=selvotec;Password=selvotec;Allow User Variables=True";
        // The double underscore maps to the configuration keys ConnectionStrings:NodeApiConnection
        // and Smtp:Port. These must be set before the factory is built so that the app reads them
        // when it starts.
        Environment.SetEnvironmentVariable("ConnectionStrings__NodeApiConnection", ConnectionString);
        Environment.SetEnvironmentVariable("Smtp__Port", smtpPort.ToString());
        Factory = new WebApplicationFactory<Program>();
    }

    /// <summary>
    /// Each call makes a new client on the in-memory test server. A given token is sent as a Bearer
    /// header on every request of that client.
    /// </summary>
    public HttpClient Client(string token = null)
    {
        var client = Factory.CreateClient();
        if (token != null) client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    /// <summary>
    /// Opens a new connection per call through the SqlClient stub, so the SQL goes through its
    /// translation. Dapper returns the first column of the first row, or default(T) when no row
    /// comes back, for example 0 for int or null for string.
    /// </summary>
    public async Task<T> Sql<T>(string sql, object parameters = null)
    {
        await using var connection = new Microsoft.Data.SqlClient.SqlConnection(ConnectionString);
        return await connection.QueryFirstOrDefaultAsync<T>(sql, parameters);
    }

    public async Task<int> Execute(string sql, object parameters = null)
    {
        await using var connection = new Microsoft.Data.SqlClient.SqlConnection(ConnectionString);
        return await connection.ExecuteAsync(sql, parameters);
    }

    /// <summary>The newest mail to this address, waiting a little for the sink to write it.</summary>
    public async Task<string> LastMail(string email, string subjectPart)
    {
        // Polls the mail folder up to 50 times at 100 ms, about five seconds in all, before giving
        // up.
        for (int i = 0; i < 50; i++)
        {
            // Newest file first by write time. A mail matches when it holds the header text "To: "
            // plus the address and the subject part anywhere in it.
            var mail = Directory.GetFiles(MailFolder, "*.eml").OrderByDescending(File.GetLastWriteTimeUtc)
                .Select(File.ReadAllText)
                .FirstOrDefault(text => text.Contains("To: " + email) && text.Contains(subjectPart));
            if (mail != null) return mail;
            await Task.Delay(100);
        }
        throw new InvalidOperationException($"No mail '{subjectPart}' to {email}");
    }

    public async Task<string> LastOtp(string email, string subjectPart) =>
        Regex.Match(await LastMail(email, subjectPart), @"Your OTP is (\d{6})").Groups[1].Value;

    public static string UniqueEmail(string prefix) =>
        $"{prefix}{Interlocked.Increment(ref _counter)}.{Guid.NewGuid().ToString("N")[..6]}@fund.example";

    /// <summary>Registers, verifies and sets the DDP of a new applicant; returns its registration id.</summary>
    public async Task<int> RegisterVerified(string email, string password, int ddpId = 1)
    {
        var client = Client();
        var register = await client.PostAsJsonAsync("/api/auth/register", NewRegistration(email, password));
        Assert.Equal(HttpStatusCode.OK, register.StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/api/auth/send-otp", new { email_id = email })).StatusCode);
        string otp = await LastOtp(email, "registration OTP");
        var verify = await client.PostAsJsonAsync("/api/auth/verify-otp", new { email_id = email, otp });
        Assert.Equal(HttpStatusCode.OK, verify.StatusCode);
        string registrationToken = (string)(await Json(verify))["data"];
        var ddp = await Client(registrationToken).PutAsJsonAsync("/api/auth/update-ddp", new { DdpId = ddpId });
        Assert.Equal(HttpStatusCode.OK, ddp.StatusCode);
        return await Sql<int>("SELECT ur_id FROM dbo.user_registration WHERE email_id = @email", new { email });
    }

    public static object NewRegistration(string email, string password) => new
    {
        email_id = email,
        password,
        number = Random.Shared.NextInt64(9_000_000_000, 9_999_999_999).ToString(),
        user_as = 1,
        entity_name = "Blue Fund",
        user_name_fpi_app = "Anna Smith",
        city = "London",
        country = "United Kingdom",
        dob = "1980-01-01T00:00:00Z"
    };

    /// <summary>A new applicant, approved by the admin and logged in; returns the JWT.</summary>
    public async Task<string> NewApplicant(string prefix = "fvci")
    {
        string email = UniqueEmail(prefix);
        int urId = await RegisterVerified(email, "Fund@2024!");
        // Each approval logs the admin in afresh rather than reusing a token.
        var approve = await Client(await Login("admin@portal.example", "Admin@123"))
            .PostAsJsonAsync("/api/admin/approve-user", new { UrId = urId, Approve = true });
        Assert.Equal(HttpStatusCode.OK, approve.StatusCode);
        return await Login(email, "Fund@2024!");
    }

    public async Task<string> Login(string email, string password)
    {
        var response = await Client().PostAsJsonAsync("/api/auth/login", new { EmailID = email, Password = password });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The login reply carries the JWT as the string in data.
        return (string)(await Json(response))["data"];
    }

    public static async Task<JsonNode> Json(HttpResponseMessage response) =>
        JsonNode.Parse(await response.Content.ReadAsStringAsync());

    private static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Selvotec.sln"))) dir = dir.Parent;
        return dir?.FullName ?? throw new InvalidOperationException("Selvotec.sln not found");
    }

    private static int FreePort()
    {
        // Port 0 lets the OS pick a free port. The listener is stopped at once, so the port is
        // free for start.sh or the SMTP sink to bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        Factory.Dispose();
        _smtp.Dispose();
        string pidFile = Path.Combine(_dbFolder, "mariadb.pid");
        // The MariaDB process is found by the pid file in the data folder. With no pid file,
        // nothing is killed.
        if (File.Exists(pidFile)) Process.GetProcessById(int.Parse(File.ReadAllText(pidFile).Trim())).Kill();
    }
}

/// <summary>
/// xUnit creates one AppFixture for all the classes marked [Collection("app")], passes it to their
/// constructors, and disposes it after the last of them has run.
/// </summary>
[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }
