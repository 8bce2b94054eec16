namespace SELVOTEC.Repositories
{
    /// <summary>
    /// Connection strings for code that has no injected configuration: read from appsettings.json
    /// (and appsettings.{environment}.json) in the application folder, then environment variables.
    /// </summary>
    public static class ConfigRepository
    {
        private static readonly Lazy<IConfiguration> _configuration = new Lazy<IConfiguration>(() =>
        {
            string? environment = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
            return new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", optional: true)
                .AddJsonFile($"appsettings.{environment}.json", optional: true)
                .AddEnvironmentVariables()
                .Build();
        });

        /// <summary>
        /// ConnectionStrings:{name}; throws when it is not set.
        /// </summary>
        public static string GetConnectionString(string name)
        {
            string? connectionString = _configuration.Value.GetConnectionString(name);
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new InvalidOperationException($"Connection string '{name}' is not configured.");
            }
            return connectionString;
        }
    }
}
