/*
 * Claim record holding a type/value pair, a soft-delete flag and the user-claim links that
 * reference it.
 */
using System.Collections.Generic;

namespace FenbeRen.One.Claims
{
    public class ClaimEntity
    {
        public int Id { get; set; }


        public string ClaimType { get; set; } = "";

        public string ClaimValue { get; set; } = "";

        public bool IsDeleted { get; set; }

        public IList<Users.UserClaim> UserClaims { get; set; } = new List<Users.UserClaim>();
    }
}
