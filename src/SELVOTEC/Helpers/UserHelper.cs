using System.Security.Claims;

namespace SELVOTEC.Helpers
{
    public static class UserHelper
    {
        public static int? GetUserIdFromClaims(ClaimsPrincipal user)
        {
            var userIdClaim = user.FindFirst(ClaimTypes.NameIdentifier);
            if (userIdClaim == null)
            {
                return null;  // User not authenticated or claim missing
            }
            // A non-numeric or out-of-range claim throws rather than returning null.
            return int.Parse(userIdClaim.Value);  // Convert the claim to an integer UserId
        }
    }
}
