using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenbeRen.One.ApiKeys
{
    public class ApiKey
    {
        [Key, Column("id")]
        public int Id { get; set; }

        [Column("api_key_type")]
        public ApiKeyType ApiKeyType { get; set; }

        /// <summary>
        /// This is the Id of the user/client that made the request. ex. email, phone.
        /// </summary>
        [Column("user_identifier"), MaxLength(255)]
        public string ClientIdentifier { get; set; } = "";

        [Column("token"), MaxLength(255)]
        public string Token { get; set; } = "";

        /// <summary>
        /// Any description that may describe why the user/client needs this key.
        /// </summary>
        [Column("description"), MaxLength(255)]
        public string Description { get; set; } = "";

        /// <summary>
        /// New keys start valid unless set otherwise.
        /// </summary>
        [Column("valid")]
        public bool Valid { get; set; } = true;

        public IList<ApiKeyClaim> Claims { get; set; } = new List<ApiKeyClaim>();
    }
}
