using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace FenbeRen.One.Users
{
    /// <summary>
    /// Reset-password tokens: "{expiry in Unix seconds}.{HMAC-SHA256 of the account and expiry, hex}".
    /// A token is valid only for its own account, unaltered and before its expiry.
    /// </summary>
    internal static class ResetPasswordTokenCodec
    {
        public static string Generate(byte[] key, string account, int expires)
        {
            var expiry = DateTimeOffset.UtcNow.AddHours(expires).ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
            return expiry + "." + Sign(key, account, expiry);
        }

        public static bool Validate(byte[] key, string account, string token)
        {
            var parts = token.Split('.');
            if (parts.Length != 2
                || !long.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var expiry)
                || expiry <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                return false;
            }
            return CryptographicOperations.FixedTimeEquals(
                Encoding.ASCII.GetBytes(Sign(key, account, parts[0])),
                Encoding.ASCII.GetBytes(parts[1]));
        }

        private static string Sign(byte[] key, string account, string expiry) =>
            Convert.ToHexString(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(account + "\n" + expiry)));
    }
}
