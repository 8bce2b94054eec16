/*
 * Holds token settings; Secret, Issuer and Audience must be set on creation, while expiry minutes
 * defaults to 0.
 */
namespace SELVOTEC.Config
{
    public class JwtSettings
    {
        public required string Secret { get; set; }
        public required string Issuer { get; set; }
        public required string Audience { get; set; }
        public int AccessTokenExpirationMinutes { get; set; }
    }
}
