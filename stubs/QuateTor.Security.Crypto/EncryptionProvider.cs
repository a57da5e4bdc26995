// Stand-in for QuateTor.Security.Crypto (the maker's own library, not served by any registry):
// a real salted SHA-256, so the same value and salt always give the same hash.
using System;
using System.Security.Cryptography;
using System.Text;

namespace QuateTor.Security.Crypto
{
    public static class EncryptionProvider
    {
        public static string SHA256Encrypt(string value, string salt)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(salt + value));
            return Convert.ToHexString(hash);
        }
    }
}
