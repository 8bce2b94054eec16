using Microsoft.Extensions.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace SELVOTEC.Helpers
{
    /// <summary>
    /// The stored format is "base64salt:base64hash". VerifyPassword must get the same useMd5 flag
    /// that was used when hashing.
    /// </summary>
    public class PasswordHasher
    {
        private readonly int _iterations; // Define iteration count
        private readonly int _saltSize; // Salt size in bytes
        private readonly int _mdSaltSize;
        private readonly int _hashSize; // Hash output size

        /// <summary>
        /// Iterations and hash size are not stored with the hash. Changing either value makes
        /// existing PBKDF2 hashes fail verification.
        /// </summary>
        public PasswordHasher(IConfiguration configuration)
        {
            _iterations = configuration.GetValue<int>("PasswordHashing:Iterations", 100_000);
            _saltSize = configuration.GetValue<int>("PasswordHashing:SaltSize", 16);
            _mdSaltSize = configuration.GetValue<int>("PasswordHashing:mdSaltSize", 16);
            _hashSize = configuration.GetValue<int>("PasswordHashing:HashSize", 32);
        }
        public string HashPassword(string password, bool useMd5 = false)
        {
            // This check sits outside the try, so callers get ArgumentException rather than the
            // wrapped CryptographicException.
            if (string.IsNullOrWhiteSpace(password))
            {
                throw new ArgumentException("Password cannot be null or empty.", nameof(password));
            }

            try
            {
                if (useMd5)
                {
                    // Generate a random salt for MD5
                    byte[] mdSaltBytes = RandomNumberGenerator.GetBytes(_mdSaltSize);
                    string mdSalt = Convert.ToBase64String(mdSaltBytes);

                    // Combine the password and MD5 salt
                    byte[] mdHashedBytes;
                    #pragma warning disable CA5351
                    using (MD5 md5 = MD5.Create())
                    {
                        // The MD5 input is the Base64 salt text plus the password, not the raw
                        // salt bytes. VerifyPassword relies on this.
                        mdHashedBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(mdSalt + password));
                    }

                    // Return the hashed password and salt in a format compatible with the database
                    return $"{mdSalt}:{Convert.ToBase64String(mdHashedBytes)}";
                }

                // Generate a random salt
                byte[] saltBytes = RandomNumberGenerator.GetBytes(_saltSize);

                // Hash the password with PBKDF2
                using var pbkdf2 = new Rfc2898DeriveBytes(password, saltBytes, _iterations, HashAlgorithmName.SHA256);
                byte[] hashBytes = pbkdf2.GetBytes(_hashSize);

                // Return the salt and hash as a combined string (Base64 encoded)
                return $"{Convert.ToBase64String(saltBytes)}:{Convert.ToBase64String(hashBytes)}";
            }
            catch (Exception ex)
            {
                throw new CryptographicException("An error occurred while hashing the password.", ex);
            }
        }

        public bool VerifyPassword(string password, string storedHash, bool useMd5 = false)
        {
            if (string.IsNullOrWhiteSpace(password) || string.IsNullOrWhiteSpace(storedHash))
            {
                return false;
            }

            try
            {
                // Split the stored hash into salt and hash
                string[] parts = storedHash.Split(':');
                // Base64 never contains ':', so anything other than two parts is malformed.
                if (parts.Length != 2)
                {
                    return false;
                }

                // Invalid Base64 throws FormatException, which the catch below turns into false.
                byte[] saltBytes = Convert.FromBase64String(parts[0]);
                byte[] storedHashBytes = Convert.FromBase64String(parts[1]);

                if (useMd5)
                {
                    // Hash the provided password with MD5

                    using MD5 md5 = MD5.Create();
                    // parts[0] is used as text to mirror the hashing path.
                    byte[] computedHashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(parts[0] + password));

                    // Compare the computed hash with the stored hash
                    return CryptographicOperations.FixedTimeEquals(computedHashBytes, storedHashBytes);
                }

                // Hash the provided password with the stored salt
                using var pbkdf2 = new Rfc2898DeriveBytes(password, saltBytes, _iterations, HashAlgorithmName.SHA256);
                // If HashSize changed, the lengths differ and FixedTimeEquals returns false rather
                // than throwing.
                byte[] computedHash = pbkdf2.GetBytes(_hashSize);

                // Compare the computed hash with the stored hash
                return CryptographicOperations.FixedTimeEquals(computedHash, storedHashBytes);
            }
            catch
            {
                // Handle invalid format or error during verification
                return false;
            }
        }
    }
}
