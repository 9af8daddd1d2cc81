/*
 * Holds a signed-in user's profile as an ISocialUser, read from JSON through snake_case keys such
 * as first_name. The JsonIgnore aliases below expose the same backing values under second names
 * without writing them to JSON twice.
 */
using Newtonsoft.Json;

namespace Foundation.AccountApi
{
    public class SocialUser:Facebook.ISocialUser
    {

        [JsonProperty("email")]
        public string Email
        {
            get;
            set;
        }


        [JsonProperty("id")]
        public string Id
        {
            get;
            set;
        }
        [JsonProperty("name")]
        public string Name
        {
            get;
            set;
        }
        [JsonProperty("first_name")]
        public string FirstName
        {
            get;
            set;
        }
        [JsonProperty("last_name")]
        public string LastName
        {
            get;
            set;
        }
        /// <summary>
        /// With no JsonProperty, this and AccessToken serialize under their C# names.
        /// </summary>
        public string ImageUrl
        {
            get;
            set;
        }
        public string AccessToken
        {
            get;
            set;
        }

        // The names the sign-in code (FacebookAuth, GoogleServices) sets; the same values as above.
        [JsonIgnore]
        public string UserID { get => Id; set => Id = value; }

        [JsonIgnore]
        public string EmailID { get => Email; set => Email = value; }

        [JsonIgnore]
        public string ImageURL { get => ImageUrl; set => ImageUrl = value; }

        /// <summary>
        /// Ignored by JSON, so it is lost on a round trip and must be set again after
        /// deserializing.
        /// </summary>
        [JsonIgnore]
        public SocialMediaType SocialMediaType { get; set; }
    }
}
