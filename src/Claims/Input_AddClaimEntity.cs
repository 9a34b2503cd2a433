/*
 * Request shapes for claim operations. The add input inherits read-only values from the add
 * arguments, and its parameterless constructor sets them to empty strings; remove and update
 * inputs are settable.
 */
using System.ComponentModel.DataAnnotations;

namespace FenbeRen.One.Claims
{
    public class Input_AddClaimEntity : CmdArgs_AddClaimEntity
    {
        public Input_AddClaimEntity() : base("", "")
        {
        }

        public Input_AddClaimEntity(string claimType, string claimValue) : base(claimType, claimValue)
        {
        }

    }

    public class Input_RemoveClaimEntity
    {
        public int Id { get; set; }
    }


    public class Input_UpdateClaimEntity
    {
        public int Id { get; set; }

        public string ClaimType { get; set; }

        public string ClaimValue { get; set; }
    }
}
