/*
 * Builds the ResponseObject envelopes that controllers return. The generic and string-data
 * variants convert an HttpStatusCode to its integer value. The validation variant flattens
 * model-state errors into a 400 response. ToActionResult later uses the stored status as the HTTP
 * status.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using SELVOTEC.Models;
using System.Net;

namespace SELVOTEC.Helpers
{
    public static class ResponseHelper
    {
        // Creates a standard response with optional data
        public static ResponseObject<T> CreateResponse<T>(HttpStatusCode statusCode, bool success, string message, T? data = default)
        {
            return new ResponseObject<T>((int)statusCode, success, message, data);
        }

        public static ResponseObject CreateResponse(HttpStatusCode statusCode, bool success, string message, string? data = null)
        {
            return new ResponseObject((int)statusCode, success, message, data);
        }

        // Creates a response object specifically for validation errors
        public static ResponseObject<List<string>> CreateValidationErrorResponse(ModelStateDictionary modelState)
        {
            // Messages from every model-state entry are gathered into one list, and an entry with
            // several errors adds each of them.
            List<string> errors = modelState.Values.SelectMany(v => v.Errors)
                                                   .Select(e => e.ErrorMessage)
                                                   .ToList();

            // The status is fixed at 400 and success at false, whatever errors were collected.
            return new ResponseObject<List<string>>(
                status: 400,
                success: false,
                message: "Validation failed",
                data: errors
            );
        }
    }
}
