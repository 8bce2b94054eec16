/*
 * Wraps a ResponseObject in an MVC ObjectResult whose body is the whole object and whose HTTP
 * status is its StatusCode.
 */
using Microsoft.AspNetCore.Mvc;
using SELVOTEC.Models;


namespace SELVOTEC.Extensions
{
    public static class ResponseExtensions
    {
        public static IActionResult ToActionResult<T>(this ResponseObject<T> response)
        {
            return new ObjectResult(response)
            {
                StatusCode = response.StatusCode
            };
        }
    }
}
