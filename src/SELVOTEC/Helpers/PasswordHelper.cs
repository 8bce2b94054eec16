using System.Security.Cryptography;
using System.Text;

namespace SELVOTEC.Helpers
{
    public static class PasswordHelper
    {
        // Method to generate a strong random password
        public static string GenerateStrongRandomPassword(int length = 12)
        {
            const string validChars = "ABCDEFGHJKLMNOPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz0123456789!@$?_-";
            StringBuilder passwordBuilder = new();
            using (var rng = RandomNumberGenerator.Create())
            {
                var randomBytes = new byte[4];

                while (passwordBuilder.Length < length)
                {
                    rng.GetBytes(randomBytes);
                    uint randomValue = BitConverter.ToUInt32(randomBytes, 0);
                    passwordBuilder.Append(validChars[(int)(randomValue % validChars.Length)]);
                }
            }
            return passwordBuilder.ToString();
        }

        // Method to generate an encryption code from org and user names
        public static string GenerateEncryptionCode(string orgName, string userName)
        {
            // Remove spaces from orgName and drop empty parts of userName
            orgName = orgName.Replace(" ", "").ToLower();
            var nameParts = userName.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);

            string userCode = "";
            // Only the first two name parts count, so "Ana Maria Lopez" gives "anma".
            if (nameParts.Length >= 2)
            {
                // First 2 chars of each part of userName, padded if necessary
                string firstPart = nameParts[0].PadRight(2, '-').Substring(0, 2);
                string secondPart = nameParts[1].PadRight(2, '-').Substring(0, 2);
                userCode = (firstPart + secondPart).ToLower();
            }
            else if (nameParts.Length == 1)
            {
                // First 4 chars of the single part of userName, padded if necessary
                userCode = nameParts[0].PadRight(4, '-').Substring(0, 4).ToLower();
            }
            else
            {
                // If userName is empty or consists only of spaces
                userCode = "----";
            }

            // First 4 chars of orgName, padded if necessary
            string orgCode = orgName.Length >= 4 ? orgName.Substring(0, 4) : orgName.PadRight(4, '-');

            return orgCode + userCode;
        }
    }
}
