/*
 * Contract for hashing a plaintext with a salt and for making random passwords of a given length.
 */
namespace FenbeRen.One.Users
{
    public interface IPasswordHasher
    {
        string ComputeHash(string plaintext, string salt);

        string GenerateRandomPassword(int length);
    }
}
