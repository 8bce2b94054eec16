/*
 * Builds a numeric one-time code of the requested length from the cryptographic random generator,
 * using one random byte for each decimal digit.
 */
using System.Security.Cryptography;

namespace SELVOTEC.Helpers
{
    public static class OtpHelper
    {
        private static readonly char[] OtpChars = "0123456789".ToCharArray();

        public static string GenerateOtp(int length = 6)
        {
            var bytes = new byte[length];

            // Use cryptographically secure random number generation
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }

            var otp = new char[length];
            for (int i = 0; i < length; i++)
            {
                // Each byte (0–255) is reduced modulo 10 to pick a digit, so byte 237 gives '7'.
                otp[i] = OtpChars[bytes[i] % OtpChars.Length];
            }

            return new string(otp);
        }
    }
}
