// Stand-in for CountlySDK.Entities.Segmentation of the Countly analytics SDK, which is not served:
// the key/value segments attached to an event.
using System.Collections.Generic;

namespace CountlySDK.Entities
{
    public class Segmentation
    {
        private readonly List<KeyValuePair<string, string>> _items = new List<KeyValuePair<string, string>>();

        public void Add(string key, string value)
        {
            _items.Add(new KeyValuePair<string, string>(key, value));
        }

        public override string ToString()
        {
            return string.Join(", ", _items);
        }
    }
}
