/*
 * Carries the encrypted token text a caller wants decrypted.
 */
namespace SELVOTEC.DTOs.DecryptToken
{
    public class DecryptRequestDto
    {
        public string encryptedToken { get; set; }
    }
}
