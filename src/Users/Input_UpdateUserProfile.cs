namespace FenbeRen.One.Users
{
    /// <summary>
    /// Null fields are left as they are.
    /// </summary>
    public class Input_UpdateUserProfile
    {
        public string Account { get; set; } = "";
        public string? UserCode { get; set; }
        public string? Email { get; set; }
        public string? Cellphone { get; set; }
        public string? Remark { get; set; }
    }
}
