/*
 * Times each request, buffers its request and response bodies, and writes one row per request to
 * the database through the sp_InsertApiLog stored procedure. InvokeAsync reads the request body
 * with buffering enabled and rewinds it. It then swaps the response stream for a MemoryStream, so
 * the downstream response can be read and afterwards copied to the client, and it calls
 * LogApiRequest whether the pipeline succeeds or throws. Bodies pass through MaskSecrets before
 * insertion, and the user id comes from the bearer token's sub claim. Logging failures are written
 * to the console and never fail the request.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using SELVOTEC.Config;
using System;
using System.Data;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace SELVOTEC.Data
{
    public class RequestLoggingMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly string _connectionString;

        // Passwords, one-time codes and issued tokens are masked before a body is logged.
        private static readonly Regex SecretField = new(@"(""(?:\w*password|otp|\w*token)""\s*:\s*)""(?:[^""\\]|\\.)*""", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches text shaped like a compact JWT, three dot-separated segments of word characters
        /// or hyphens starting with eyJ, anywhere in the body, including inside fields that
        /// SecretField does not name.
        /// </summary>
        private static readonly Regex Jwt = new(@"eyJ[\w-]*\.[\w-]*\.[\w-]*");

        public RequestLoggingMiddleware(RequestDelegate next, IConfiguration configuration, IOptions<DbSettings> dbSettings)
        {
            _next = next;
            _connectionString = dbSettings?.Value.ConnectionString ?? throw new InvalidOperationException("Database connection string is missing.");
        }

        public async Task InvokeAsync(HttpContext context)
        {
            var stopwatch = Stopwatch.StartNew();

            // Read the request body
            string requestBody = await ReadRequestBody(context.Request);

            // Capture the response body
            var originalResponseBodyStream = context.Response.Body;
            using (var responseBodyStream = new MemoryStream())
            {
                context.Response.Body = responseBodyStream;

                try
                {
                    await _next(context);
                    // The stream is rewound twice: once to read the captured response as text, and
                    // again so CopyToAsync sends the whole body to the client.
                    responseBodyStream.Seek(0, SeekOrigin.Begin);
                    string responseBody = await new StreamReader(responseBodyStream).ReadToEndAsync();
                    responseBodyStream.Seek(0, SeekOrigin.Begin);

                    // The client receives the body only here, after the downstream pipeline has
                    // finished, because everything it wrote went into the MemoryStream.
                    await responseBodyStream.CopyToAsync(originalResponseBodyStream);

                    stopwatch.Stop();
                    long responseTime = stopwatch.ElapsedMilliseconds;

                    // The database insert is awaited before the request completes, so it adds
                    // latency to every request but not to responseTime, which was measured just
                    // before.
                    await LogApiRequest(context, requestBody, responseBody, responseTime);
                }
                catch (Exception)
                {
                    stopwatch.Stop();
                    long responseTime = stopwatch.ElapsedMilliseconds;

                    // On an exception, the log holds a fixed message in place of the response
                    // body, and the status code logged is whatever the response held when the
                    // exception escaped.
                    await LogApiRequest(context, requestBody, "Exception during processing", responseTime);
                    throw;
                }
                finally
                {
                    // Restores the client stream in every case before the MemoryStream is
                    // disposed.
                    context.Response.Body = originalResponseBodyStream;
                }
            }
        }

        private async Task<string> ReadRequestBody(HttpRequest request)
        {
            // Buffering makes the body seekable so it can be rewound after reading, and leaveOpen
            // true below keeps the request stream usable by later middleware.
            request.EnableBuffering();

            using (var reader = new StreamReader(request.Body, System.Text.Encoding.UTF8, true, 1024, true))
            {
                var body = await reader.ReadToEndAsync();
                request.Body.Position = 0; // Reset for other middleware
                return body;
            }
        }

        private async Task LogApiRequest(HttpContext context, string requestBody, string responseBody, long responseTime)
        {
            try
            {
                var userId = string.Empty;
                var authHeader = context.Request.Headers["Authorization"].FirstOrDefault();

                if (!string.IsNullOrEmpty(authHeader) && authHeader.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    var token = authHeader.Substring("Bearer ".Length).Trim();

                    try
                    {
                        var tokenHandler = new JwtSecurityTokenHandler();
                        var jwtToken = tokenHandler.ReadJwtToken(token);
                        // A token without a sub claim yields null, which is sent as DBNull below;
                        // a token that fails to parse leaves the initial value in place.
                        userId = jwtToken.Claims.FirstOrDefault(c => c.Type == "sub")?.Value;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error parsing JWT: " + ex.Message);
                    }
                }
                using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
                {
                    await connection.OpenAsync();

                    using (var command = new System.Data.SqlClient.SqlCommand("sp_InsertApiLog", connection))
                    {
                        command.CommandType = CommandType.StoredProcedure;

                        command.Parameters.AddWithValue("@UserId", userId ?? (object)DBNull.Value);
                        command.Parameters.AddWithValue("@RequestPath", context.Request.Path.Value);
                        command.Parameters.AddWithValue("@HttpMethod", context.Request.Method);
                        command.Parameters.AddWithValue("@QueryString", context.Request.QueryString.Value ?? (object)DBNull.Value);
                        // Example: {"newPassword":"x1","otp":"123"} is stored as
                        // {"newPassword":"***","otp":"***"}.
                        command.Parameters.AddWithValue("@RequestBody", MaskSecrets(requestBody) ?? (object)DBNull.Value);
                        command.Parameters.AddWithValue("@ResponseBody", MaskSecrets(responseBody) ?? (object)DBNull.Value);
                        // Read after the pipeline has finished, so it reflects the final response
                        // status.
                        command.Parameters.AddWithValue("@StatusCode", context.Response.StatusCode);
                        command.Parameters.AddWithValue("@ResponseTime", responseTime);

                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error logging API request: " + ex.Message);
            }
        }

        /// <summary>
        /// The field rule runs first and then the JWT rule: {"accessToken":"eyJa.b.c"} is masked by
        /// the field rule, while {"data":"eyJa.b.c"} becomes {"data":"***"} through the JWT rule.
        /// </summary>
        private static string MaskSecrets(string body) =>
            body == null ? null : Jwt.Replace(SecretField.Replace(body, "$1\"***\""), "***");
    }
}
