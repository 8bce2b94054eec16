/*
 * Builds and starts the web host. It registers an allow-any CORS policy, sets up Serilog with a
 * console sink and a daily file sink, and applies the project's extension methods for environment
 * variables, logging, required configuration and services. After the build it applies CORS, maps
 * controllers, awaits a database check, and adds the custom middleware and request logging before
 * running.
 */
using SELVOTEC.Extensions;
using SELVOTEC.Data;
using SELVOTEC.Services;
using Serilog;

internal class Program
{
    private static async Task Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);


        // Register CORS FIRST
        builder.Services.AddCors(options =>
        {
            options.AddPolicy("AllowAll", policy =>
            {
                policy.AllowAnyOrigin()
                       .AllowAnyMethod()
                       .AllowAnyHeader();
            });
        });

        // The file sink rolls daily; because rollOnFileSizeLimit is false, Serilog drops further
        // events once a day's file reaches 1 GB, and it keeps 31 files.
        Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Information()
                // Console Sink
                .WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
                // File Sink
                .WriteTo.File("logs/selvotec_backend-.log",
                    rollingInterval: RollingInterval.Day,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    fileSizeLimitBytes: 1_073_741_824, // 1 GB limit per file
                    retainedFileCountLimit: 31,         // Keep 31 days of history
                    rollOnFileSizeLimit: false)
                .CreateLogger();

        builder.Host.UseSerilog();

        builder.LoadEnvironmentVariables()
                .ConfigureCustomLogging()
                .EnsureCriticalConfigurations()
                .ConfigureCustomServices();

        var app = builder.Build();
        var logger = app.Services.GetRequiredService<ILogger<Program>>();



        app.UseCors("AllowAll");

        app.MapControllers();

        // This is awaited before RunAsync, so the host starts listening only after the check
        // completes.
        await app.VerifyDatabaseConnection(logger);

        app.ConfigureCustomMiddleware();

        app.UseMiddleware<RequestLoggingMiddleware>();
        await app.RunAsync();
    }
}
