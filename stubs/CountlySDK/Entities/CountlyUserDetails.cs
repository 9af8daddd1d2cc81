// Stand-in for CountlySDK.Entities.CountlyUserDetails of the Countly analytics SDK, which is not
// served: the user profile, kept in memory only.
using System.Collections.Generic;

namespace CountlySDK.Entities
{
    public class CountlyUserDetails
    {
        public string Email { get; set; }

        public Dictionary<string, string> Custom { get; } = new Dictionary<string, string>();
    }
}
