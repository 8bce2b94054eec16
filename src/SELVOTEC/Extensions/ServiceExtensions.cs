/*
 * Extends the web app builder and the built app with start-up steps. These steps load environment
 * variables into configuration, swap logging over to Serilog and fail fast when the connection
 * string or any JWT setting is blank. They also register the repositories and services, JWT bearer
 * authentication and permission-based authorization, then check the database and add the auth
 * middleware. Builder methods return the builder so they can be chained.
 * EnsureCriticalConfigurations has to run before the JWT options are first built, because those
 * options read the same keys.
 */
using System.Text;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.IdentityModel.Tokens;
using SELVOTEC.Authorization.Handlers;
using SELVOTEC.Authorization.PolicyProviders;
using SELVOTEC.Config;
using SELVOTEC.Data;
using SELVOTEC.Helpers;
using SELVOTEC.Interfaces;
using SELVOTEC.Repositories;
using SELVOTEC.Repositories.AuthRepositories;
using SELVOTEC.Repositories.Fvci;
using SELVOTEC.Repositories.UserRegistrationRepositories;
using SELVOTEC.Services;
using Serilog;

namespace SELVOTEC.Extensions
{
    /// <summary>
    /// The start-up steps Program.cs calls, in its order.
    /// </summary>
    public static class ServiceExtensions
    {
        public static WebApplicationBuilder LoadEnvironmentVariables(this WebApplicationBuilder builder)
        {
            // Added last, so environment variables override earlier sources such as appsettings
            // files; for example, Jwt__Secret replaces Jwt:Secret.
            builder.Configuration.AddEnvironmentVariables();
            return builder;
        }

        public static WebApplicationBuilder ConfigureCustomLogging(this WebApplicationBuilder builder)
        {
            // Clearing providers first stops the console and debug loggers from duplicating
            // Serilog output. Log.Logger must already be configured, because Serilog's default
            // static logger discards events.
            builder.Logging.ClearProviders();
            builder.Logging.AddSerilog(Log.Logger);
            return builder;
        }

        public static WebApplicationBuilder EnsureCriticalConfigurations(this WebApplicationBuilder builder)
        {
            var configuration = builder.Configuration;
            // Keys nest with ':'; ConnectionStrings:NodeApiConnection is what
            // GetConnectionString("NodeApiConnection") reads later.
            string[] required = { "ConnectionStrings:NodeApiConnection", "Jwt:Secret", "Jwt:Issuer", "Jwt:Audience" };
            // Whitespace-only values count as missing; for example, Jwt:Secret set to " " puts
            // that key in the list.
            var missing = required.Where(key => string.IsNullOrWhiteSpace(configuration[key])).ToList();
            if (missing.Count > 0)
            {
                // Every missing key is named in one message, and start-up stops before any request
                // is served.
                throw new InvalidOperationException("Missing critical configuration: " + string.Join(", ", missing));
            }
            return builder;
        }

        public static WebApplicationBuilder ConfigureCustomServices(this WebApplicationBuilder builder)
        {
            var services = builder.Services;
            var configuration = builder.Configuration;

            // Only the connection string is copied into DbSettings; other DbSettings members keep
            // their defaults.
            services.Configure<DbSettings>(settings => settings.ConnectionString = configuration.GetConnectionString("NodeApiConnection"));
            // Binds the Jwt section by property name, so JwtSettings members must match the
            // configuration keys.
            services.Configure<JwtSettings>(configuration.GetSection("Jwt"));
            services.AddHttpContextAccessor();

            // Scoped: one DBContextDapper per request, shared by every repository resolved within
            // that request.
            services.AddScoped<DBContextDapper>();
            services.AddScoped<IUserRepository, UserRepository>();
            services.AddScoped<IUserRegistrationRepository, UserRegistrationRepository>();
            services.AddScoped<IRoleRepository, RoleRepository>();
            services.AddScoped<IPermissionRepository, PermissionRepository>();
            services.AddScoped<ISessionRepository, SessionRepository>();
            services.AddScoped<IOtpRepository, OtpRepository>();
            services.AddScoped<IMasterRepository, MasterRepository>();
            services.AddScoped<IDashboardRepository, DashboardRepository>();
            services.AddScoped<IATSMasterRepository, ATSMasterRepository>();
            services.AddScoped<IApplicationRepository, ApplicationRepository>();
            services.AddScoped<IFvciApplicationRepository, FvciApplicationRepository>();
            services.AddScoped<IAuthService, AuthService>();
            services.AddScoped<IEmailHelper, EmailHelper>();
            services.AddScoped<IPdfGeneratorService, PdfGeneratorService>();
            services.AddScoped<IPdfTemplateService, PdfTemplateService>();
            // Singleton, so PasswordHasher must hold no per-request state.
            services.AddSingleton<PasswordHasher>();
            services.AddScoped<JwtTokenService>();

            // These values are read when the bearer options are first built. A missing Secret
            // would make GetBytes throw at that point, which is why the earlier check covers
            // Jwt:Secret.
            var jwt = configuration.GetSection("Jwt");
            services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
                .AddJwtBearer(options =>
                {
                    // A token passes only if its issuer, audience, expiry and signature all check
                    // out. The key is the UTF-8 bytes of Jwt:Secret, so tokens must be signed with
                    // that same secret. Expiry is checked with the library's default five-minute
                    // clock skew.
                    options.TokenValidationParameters = new TokenValidationParameters
                    {
                        ValidateIssuer = true,
                        ValidateAudience = true,
                        ValidateLifetime = true,
                        ValidateIssuerSigningKey = true,
                        ValidIssuer = jwt["Issuer"],
                        ValidAudience = jwt["Audience"],
                        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwt["Secret"]))
                    };
                });
            // Replaces the default policy provider, so policy names are resolved by
            // PermissionPolicyProvider; as a singleton, it must not take scoped services.
            services.AddSingleton<IAuthorizationPolicyProvider, PermissionPolicyProvider>();
            // Scoped, so the handler may depend on scoped services such as the repositories.
            services.AddScoped<IAuthorizationHandler, PermissionHandler>();
            services.AddControllers();
            return builder;
        }

        /// <summary>
        /// Opens a scope because DBContextDapper is scoped and has to be resolved from one. A
        /// failed test only logs an error, and start-up carries on.
        /// </summary>
        public static async Task VerifyDatabaseConnection(this WebApplication app, Microsoft.Extensions.Logging.ILogger logger)
        {
            using var scope = app.Services.CreateScope();
            var dbContext = scope.ServiceProvider.GetRequiredService<DBContextDapper>();
            if (dbContext.TestConnection())
                logger.LogInformation("✅ Database connection verified.");
            else
                logger.LogError("❌ Database connection could not be verified.");
            // Nothing here is awaited; this line only keeps the async Task signature for callers
            // that await it.
            await Task.CompletedTask;
        }

        public static WebApplication ConfigureCustomMiddleware(this WebApplication app)
        {
            // Authentication must come first so HttpContext.User is set before authorization
            // evaluates policies; in the reverse order, every request would look anonymous.
            app.UseAuthentication();
            app.UseAuthorization();
            return app;
        }
    }
}
