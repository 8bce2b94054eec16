/*
 * Holds one database connection string, which is not marked required and may be null.
 */
namespace SELVOTEC.Config
{
    public class DbSettings
    {
        public string ConnectionString { get; set; }
    }
}
