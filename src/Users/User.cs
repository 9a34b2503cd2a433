using System.Collections.Generic;
using FenbeRen.One.Claims;

namespace FenbeRen.One.Users
{
    public class User
    {
        public int Id { get; set; }

        public string Account { get; set; } = "";

        /// <summary>
        /// Hash of the password with the pepper and Salt, never the plain text.
        /// </summary>
        public string Password { get; set; } = "";

        public string Salt { get; set; } = "";

        public string Name { get; set; } = "";

        /// <summary>
        /// The user's card number.
        /// </summary>
        public string? Code { get; set; }

        public string? Email { get; set; }

        public string? Cellphone { get; set; }

        public string? Remark { get; set; }

        /// <summary>
        /// 0 active, -1 disabled.
        /// </summary>
        public int Status { get; set; }

        public bool IsLocalLoginAllowed { get; set; }

        public IList<UserClaim> UserClaims { get; set; } = new List<UserClaim>();
    }

    /// <summary>
    /// 领域模型，User关联到的Claim
    /// </summary>
    public class UserClaim
    {
        public int Id { get; set; }

        public int UserId { get; set; }
        public int ClaimEntityId { get; set; }

        public User User { get; set; } = null!;
        public ClaimEntity ClaimEntity { get; set; } = null!;
    }
}
