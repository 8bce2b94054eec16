/*
 * Writes each activity entry as one structured Serilog Information event. Nothing is stored or
 * awaited, and the returned task is already complete.
 */
using Serilog;

namespace SELVOTEC.Repositories
{
    /// <summary>
    /// Activity log entries, written through the application's Serilog logger.
    /// </summary>
    public static class LogsRepository
    {
        public static Task SaveLog(string activity, string description, string userId, string userIP, string actionName, string serviceName, string modelName, string log)
        {
            // This goes through the static Log.Logger, so entries are discarded until the
            // application configures that logger.
            Log.Information(
                "{Activity} {Description} user={UserId} ip={UserIP} {ServiceName}/{ModelName}/{ActionName} {Log}",
                activity, description, userId, userIP, serviceName, modelName, actionName, log);
            return Task.CompletedTask;
        }
    }
}
