/*
 * Adds RequestLoggingMiddleware to the pipeline, so it wraps and logs every component registered
 * after this call.
 */
using Microsoft.AspNetCore.Builder;

namespace SELVOTEC.Data
{
    public static class RequestLoggingMiddlewareExtensions
    {
        public static IApplicationBuilder UseRequestLogging(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<RequestLoggingMiddleware>();
        }
    }
}
