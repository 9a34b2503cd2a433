namespace FenbeRen.One.Shared
{
    public class OneSettings
    {
        /// <summary>
        /// Mixed into every password hash, beside the user's own salt.
        /// </summary>
        public string PasswordPepper { get; set; } = "";

        /// <summary>
        /// HMAC-SHA256 key of reset-password tokens, at least 32 bytes; PasswordPepper when empty.
        /// </summary>
        public string ResetPasswordTokenKey { get; set; } = "";
    }
}
