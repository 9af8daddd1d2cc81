using Newtonsoft.Json;

namespace Boom3D
{
    /// <summary>
    /// Fields absent from the response stay null.
    /// </summary>
    class SocialUser:Facebook.ISocialUser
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
        /// Without JsonProperty these map to keys named after the properties, and they otherwise
        /// stay null until set in code.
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
   
    }
}
