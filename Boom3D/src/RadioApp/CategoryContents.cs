namespace Boom3D.RadioApp
{
    //Data Model for Country Contents; CountryCode selects the country's stations
    public class CountryContent : TopicContent
    {
        public string CountryCode { get; set; }
    }

    //Data Model for Mood Contents
    public class MoodContent : TopicContent
    {
    }

    //Data Model for Music Genre Contents
    public class GenreContent : TopicContent
    {
    }
}
