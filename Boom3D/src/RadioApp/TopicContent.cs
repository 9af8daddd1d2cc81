using SQLite;

namespace Boom3D.RadioApp
{
    //Data Model for Topic Contents
    public class TopicContent
    {
        // Data Model Properties
        // Basic Details
        public string Type { get; set; }
        /// <summary>
        /// Carries no SQLite table or key attributes, unlike RadioContent.
        /// </summary>
        public string Permalink { get; set; }
        public string Name { get; set; }

        //Additional Details
        public int ChildCount { get; set; }
        public int ProductCount { get; set; }
        public string Logo { get; set; }
    }
}
