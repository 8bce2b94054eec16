/*
 * Drives the authentication endpoints over HTTP against the shared running app, and checks the
 * results in the responses, in the database through app.Sql, and in mail read back through the
 * fixture. Each test makes its own account with AppFixture.UniqueEmail, RegisterVerified or
 * NewApplicant, so tests sharing the fixture do not collide on addresses. The usual path is:
 * register, send an OTP, fetch that OTP with app.LastOtp, verify it to get a JWT, then call
 * protected endpoints with app.Client(token). Login, session replacement, forgot-password with a
 * password-protected PDF, and token decryption follow the same pattern.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Selvotec.Tests;

/// <summary>
/// The shared AppFixture arrives through the primary constructor parameter, and xUnit runs the
/// classes of one collection one after another rather than in parallel.
/// </summary>
[Collection("app")]
public class AuthTests(AppFixture app)
{
    [Fact]
    public async Task Register_then_a_second_registration_with_the_same_email_answers_409()
    {
        string email = AppFixture.UniqueEmail("dup");
        var client = app.Client();

        var first = await client.PostAsJsonAsync("/api/auth/register", AppFixture.NewRegistration(email, "Fund@2024!"));
        // The second body is identical to the first, password included, so the Conflict can only
        // come from the repeated email.
        var second = await client.PostAsJsonAsync("/api/auth/register", AppFixture.NewRegistration(email, "Fund@2024!"));

        Assert.Equal(HttpStatusCode.OK, first.StatusCode);
        Assert.Equal(HttpStatusCode.Conflict, second.StatusCode);
    }

    [Fact]
    public async Task Otp_is_mailed_a_wrong_one_is_refused_and_the_right_one_verifies_and_allows_setting_the_ddp()
    {
        string email = AppFixture.UniqueEmail("otp");
        var client = app.Client();
        await client.PostAsJsonAsync("/api/auth/register", AppFixture.NewRegistration(email, "Fund@2024!"));

        await client.PostAsJsonAsync("/api/auth/send-otp", new { email_id = email });
        string otp = await app.LastOtp(email, "registration OTP");
        // The wrong code is chosen so that it can never equal the real one. If the mailed OTP is
        // "000000", "111111" is sent; otherwise "000000" is sent.
        var wrong = await client.PostAsJsonAsync("/api/auth/verify-otp", new { email_id = email, otp = otp == "000000" ? "111111" : "000000" });
        var right = await client.PostAsJsonAsync("/api/auth/verify-otp", new { email_id = email, otp });
        // The data field of a successful verify-otp answer is the token string itself, and it is
        // the only credential this test has for update-ddp.
        string token = (string)(await AppFixture.Json(right))["data"];
        var ddp = await app.Client(token).PutAsJsonAsync("/api/auth/update-ddp", new { DdpId = 2 });

        Assert.Matches(@"^\d{6}$", otp);
        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        Assert.Equal(HttpStatusCode.OK, right.StatusCode);
        Assert.Equal(HttpStatusCode.OK, ddp.StatusCode);
        // ReadJwtToken only parses the token without validating it; ValidTo is UTC. The 25 to 30
        // minute window allows for time spent in the test, so a 30-minute token read a few seconds
        // later still passes.
        var lifetime = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ReadJwtToken(token).ValidTo - DateTime.UtcNow;
        Assert.InRange(lifetime, TimeSpan.FromMinutes(25), TimeSpan.FromMinutes(30));
        // Filtering on is_verified = 1 proves that the verification and the DDP change landed on
        // the same row.
        Assert.Equal(2, await app.Sql<int>("SELECT ddp_id FROM dbo.user_registration WHERE email_id = @email AND is_verified = 1", new { email }));
    }

    [Fact]
    public async Task An_otp_older_than_five_minutes_has_expired()
    {
        string email = AppFixture.UniqueEmail("late");
        var client = app.Client();
        await client.PostAsJsonAsync("/api/auth/register", AppFixture.NewRegistration(email, "Fund@2024!"));
        await client.PostAsJsonAsync("/api/auth/send-otp", new { email_id = email });
        string otp = await app.LastOtp(email, "registration OTP");
        // This moves the OTP's timestamp six minutes into the past, one minute beyond the
        // five-minute limit the test checks, instead of waiting.
        await app.Execute("UPDATE dbo.otp SET otp_dt = NOW() - INTERVAL 6 MINUTE WHERE otp_value = @otp", new { otp });

        var response = await client.PostAsJsonAsync("/api/auth/verify-otp", new { email_id = email, otp });

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("OTP has expired", (string)(await AppFixture.Json(response))["message"]);
    }

    [Fact]
    public async Task An_approved_applicant_logs_in_and_reads_profile_and_permissions()
    {
        string email = AppFixture.UniqueEmail("me");
        int urId = await app.RegisterVerified(email, "Fund@2024!");
        var check = app.Client();
        // This login attempt comes before the admin approval, so its 401 shows that a verified but
        // unapproved applicant cannot log in.
        var beforeApproval = await check.PostAsJsonAsync("/api/auth/login", new { EmailID = email, Password = "Fund@2024!" });
        await app.Client(await app.Login("admin@portal.example", "Admin@123"))
            .PostAsJsonAsync("/api/admin/approve-user", new { UrId = urId, Approve = true });
        // This session check must run before app.Login: the same call returns false here and true
        // after the login, which shows the flag comes from that login.
        var noSession = await AppFixture.Json(await check.PostAsJsonAsync("/api/auth/check-active-session", new { EmailID = email, Password = "Fund@2024!" }));
        string token = await app.Login(email, "Fund@2024!");
        var session = await AppFixture.Json(await check.PostAsJsonAsync("/api/auth/check-active-session", new { EmailID = email, Password = "Fund@2024!" }));

        var me = await AppFixture.Json(await app.Client(token).GetAsync("/api/common/me"));
        var permissions = await AppFixture.Json(await app.Client(token).GetAsync("/api/auth/user-permissions"));

        Assert.Equal(HttpStatusCode.Unauthorized, beforeApproval.StatusCode);
        Assert.False((bool)noSession["data"]["hasActiveSession"]);
        Assert.True((bool)session["data"]["hasActiveSession"]);
        Assert.Equal(email, (string)me["data"]["email_id"]);
        Assert.Equal("FVCI", (string)me["data"]["role_code"]);
        Assert.Equal("FVCI", (string)permissions["data"]["roleCode"]);
        Assert.Contains("create_one_fvci_application", permissions["data"]["permissions"].ToJsonString());
    }

    [Fact]
    public async Task A_wrong_password_answers_401()
    {
        // The password is one character off the admin password used elsewhere in these tests, so
        // only the password check can cause the 401.
        var response = await app.Client().PostAsJsonAsync("/api/auth/login", new { EmailID = "admin@portal.example", Password = "Admin@124" });

        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }

    [Fact]
    public async Task A_second_login_ends_the_first_session()
    {
        string token = await app.NewApplicant("twice");
        // NewApplicant returns only a token, so the email is read back from /me before logging in
        // again.
        string email = (string)(await AppFixture.Json(await app.Client(token).GetAsync("/api/common/me")))["data"]["email_id"];

        string newer = await app.Login(email, "Fund@2024!");

        // After the second login the first token is refused, so each account keeps only its latest
        // session.
        Assert.Equal(HttpStatusCode.Unauthorized, (await app.Client(token).GetAsync("/api/common/me")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await app.Client(newer).GetAsync("/api/common/me")).StatusCode);
    }

    [Fact]
    public async Task Forgot_password_mails_a_new_password_in_an_encrypted_pdf_that_then_logs_in_and_can_be_replaced()
    {
        string token = await app.NewApplicant("forgot");
        string email = (string)(await AppFixture.Json(await app.Client(token).GetAsync("/api/common/me")))["data"]["email_id"];
        var client = app.Client();

        await client.PostAsJsonAsync("/api/auth/forgot-password/send-otp", new { email_id = email });
        string otp = await app.LastOtp(email, "password reset OTP");
        var verify = await client.PostAsJsonAsync("/api/auth/forgot-password/verify-otp", new { email_id = email, otp });
        // Verifying the reset OTP is what causes the new-password mail that MailedPassword reads.
        string newPassword = await MailedPassword(email);

        // The mailed password gives a working login, and that token is the one allowed to set a
        // chosen password.
        string temporary = await app.Login(email, newPassword);
        var set = await app.Client(temporary).PostAsJsonAsync("/api/auth/forgot-password/set-new-password", new { NewPassword = "Chosen@2025" });

        Assert.Equal(HttpStatusCode.OK, verify.StatusCode);
        Assert.Equal(HttpStatusCode.OK, set.StatusCode);
        Assert.False(string.IsNullOrEmpty(await app.Login(email, "Chosen@2025")));
    }

    [Fact]
    public async Task Forgot_password_of_a_registration_not_yet_verified_mails_the_new_password()
    {
        string email = AppFixture.UniqueEmail("pending");
        var client = app.Client();
        await client.PostAsJsonAsync("/api/auth/register", AppFixture.NewRegistration(email, "Fund@2024!"));

        await client.PostAsJsonAsync("/api/auth/forgot-password/send-otp", new { email_id = email });
        string otp = await app.LastOtp(email, "password reset OTP");
        var verify = await client.PostAsJsonAsync("/api/auth/forgot-password/verify-otp", new { email_id = email, otp });

        Assert.Equal(HttpStatusCode.OK, verify.StatusCode);
        // The new password must be exactly 12 characters with no whitespace, even though this
        // registration was never verified.
        Assert.Matches(@"^\S{12}$", await MailedPassword(email));
    }

    /// <summary>The new password in the mailed PDF, which opens only with the code made from the names.</summary>
    private async Task<string> MailedPassword(string email)
    {
        // Takes the last mail for this address with the given subject.
        string mail = await app.LastMail(email, "Your new password");
        // Lazily matches from the PDF part's content type to its first blank line, then captures
        // the base64 body. CR and LF are in the character class because MIME wraps base64 across
        // lines.
        string pdfBase64 = Regex.Match(mail, @"application/pdf[\s\S]*?\r\n\r\n([A-Za-z0-9+/=\r\n]+)").Groups[1].Value;
        // The line breaks are removed before Convert.FromBase64String is called.
        byte[] pdf = Convert.FromBase64String(pdfBase64.Replace("\r\n", ""));
        // Opening the PDF without a password must fail, which shows that the attachment is
        // encrypted.
        Assert.ThrowsAny<Exception>(() => new iTextSharp.text.pdf.PdfReader(pdf));
        // Open code: first 4 letters of "Blue Fund" without spaces + first 2 of "Anna" and "Smith".
        var reader = new iTextSharp.text.pdf.PdfReader(pdf, Encoding.ASCII.GetBytes("blueansm"));
        // Latin-1 maps each byte to one character, so the ASCII text in the content stream comes
        // through unchanged.
        string page = Encoding.Latin1.GetString(reader.GetPageContent(1));
        // Captures what sits between the label and the closing parenthesis of the PDF string that
        // is followed by the Tj show-text operator. The lazy match stops at the first ")".
        return Regex.Match(page, @"Your new password is: (.+?)\) ?Tj").Groups[1].Value;
    }

    [Fact]
    public async Task Decrypt_token_reverses_the_usb_token_encryption()
    {
        // Aes.Create defaults to CBC mode with PKCS7 padding. For the assertion to hold, the
        // endpoint must decrypt with the same key, IV, mode and padding.
        using var aes = Aes.Create();
        // The 32 UTF-8 characters become 32 bytes, so this is AES-256.
        aes.Key = Encoding.UTF8.GetBytes("YOUR_32_CHARACTER_DECRYPTION_KEY");
        // The IV is 16 bytes, the AES block size.
        aes.IV = new byte[16];
        byte[] plain = Encoding.UTF8.GetBytes("token-serial-42");
        string encrypted = Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));

        // The caller is signed in as the seeded DDP user; the anonymous call below is the same
        // request without a token.
        var signedIn = app.Client(await app.Login("ddp1@portal.example", "Ddp@1234"));
        var good = await AppFixture.Json(await signedIn.PostAsJsonAsync("/api/auth/decrypt-token", new { encryptedToken = encrypted }));
        // A string that is not valid base64 must give 400 rather than a server error.
        var bad = await signedIn.PostAsJsonAsync("/api/auth/decrypt-token", new { encryptedToken = "not base64!" });
        var anonymous = await app.Client().PostAsJsonAsync("/api/auth/decrypt-token", new { encryptedToken = encrypted });

        Assert.Equal("token-serial-42", (string)good["data"]);
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
    }
}
