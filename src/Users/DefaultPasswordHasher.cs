/*
 * Hashes user passwords and generates random ones. ComputeHash mixes the plaintext with the
 * configured pepper and a per-user salt. GenerateRandomPassword draws characters through NextInt,
 * which turns cryptographic random bytes into unbiased indexes, and ShuffleString then reorders
 * the result with the same generator.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Options;
using FenbeRen.One.Shared;

namespace FenbeRen.One.Users
{
    internal class DefaultPasswordHasher : IPasswordHasher {
        private readonly OneSettings _opts;
        public DefaultPasswordHasher(IOptions<OneSettings> opts){
            _opts = opts.Value;
        }
        public string ComputeHash(string plaintext, string salt)
        {
            // The hash input is the plaintext, pepper and salt joined by slashes. For example,
            // "abc" with pepper "P" and salt "S" hashes "abc/P/S", and the 20-byte SHA1 digest
            // becomes a 28-character Base64 string.
            using(var hasher = HashAlgorithm.Create("SHA1")){
                return Convert.ToBase64String(hasher.ComputeHash(Encoding.UTF8.GetBytes(plaintext + "/" + _opts.PasswordPepper + "/" + salt)));
            }
            
        }

        public string GenerateRandomPassword(int length)
        {
            const string Lowercase = "abcdefghijklmnopqrstuvwxyz";
            const string Uppercase = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            const string Digits = "0123456789";
            const string SpecialChars = "!@#$%^&*()-_=+[]{}|;:,.<>?";
            const string AllChars = Uppercase + Lowercase + Digits + SpecialChars;
            StringBuilder password = new StringBuilder();
            using (var random = RandomNumberGenerator.Create())
            {
                // One character from each class is placed first, so every result holds at least
                // one of each. If length is below 4 the loop adds nothing, and the result is still
                // 4 characters long.
                password.Append(Uppercase[NextInt(random, Uppercase.Length)]);
                password.Append(Lowercase[NextInt(random, Lowercase.Length)]);
                password.Append(Digits[NextInt(random, Digits.Length)]);
                password.Append(SpecialChars[NextInt(random, SpecialChars.Length)]);
                for (int i = 4; i < length; i++)
                {
                    password.Append(AllChars[NextInt(random, AllChars.Length)]);
                }
                return ShuffleString(password.ToString(), random);
            }
        }
        private string ShuffleString(string input, RandomNumberGenerator random)
        {
            char[] chars = input.ToCharArray();
            // This is a Fisher–Yates pass: each position i swaps with a uniformly chosen index in
            // 0..i, which moves the four guaranteed characters away from the front.
            for (int i = chars.Length - 1; i > 0; i--)
            {
                int swapIndex = NextInt(random, i + 1);
                (chars[i], chars[swapIndex]) = (chars[swapIndex], chars[i]);
            }
            return new string(chars);
        }

        private static int NextInt(RandomNumberGenerator random, int maxExclusive)
        {
            var buffer = new byte[4];
            // Rejection sampling keeps the modulo unbiased: limit is the largest multiple of
            // maxExclusive in uint range. For the 88 characters of AllChars, 4294967295 % 88 = 47,
            // so limit is 4294967248 and only draws below it are kept.
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)maxExclusive);
            uint value;
            do
            {
                random.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);
            return (int)(value % (uint)maxExclusive);
        }
    }
}
