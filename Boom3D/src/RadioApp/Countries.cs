/*
 * Defines the Newtonsoft.Json shapes for paged catalog responses. Countries, Moods, MusicGenre and
 * Topic share one envelope: an untyped message list, a path list of named entries with permalink
 * and counts, and a body. The body holds paging counters plus a content list whose element type
 * differs per response. Radios has only message and body, while Monitoring, Reason, Error, Social
 * and Tag describe further nested objects.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace Boom3D.RadioApp
{
    /// <summary>
    /// One path entry of a Countries response. A missing childCount or productCount leaves 0, while
    /// an explicit JSON null for either makes Newtonsoft throw, because the properties are
    /// non-nullable int.
    /// </summary>
    public class FullPath
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("permalink")]
        public string Permalink { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("childCount")]
        public int ChildCount { get; set; }

        [JsonProperty("productCount")]
        public int ProductCount { get; set; }
    }

    /// <summary>
    /// Paging block of a Countries response. Page, TotalPages and TotalResults are taken from the
    /// JSON with no check that Page lies within TotalPages, and Content stays null when its key is
    /// absent.
    /// </summary>
    public class BodyFrame
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("totalPages")]
        public int TotalPages { get; set; }

        [JsonProperty("totalResults")]
        public int TotalResults { get; set; }

        [JsonProperty("content")]
        public List<CountryContent> Content { get; set; }
    }

    public class Countries
    {
        /// <summary>
        /// Typed as a list of object so that any element shape deserializes. Newtonsoft yields JSON
        /// objects and arrays as JToken instances and primitives as CLR values.
        /// </summary>
        [JsonProperty("message")]
        public List<object> Message { get; set; }

        [JsonProperty("path")]
        public List<FullPath> Path { get; set; }

        [JsonProperty("body")]
        public BodyFrame Body { get; set; }
    }

   

    /// <summary>
    /// Has the same fields as FullPath and exists as a separate type for Moods.
    /// </summary>
    public class MoodPath
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("permalink")]
        public string Permalink { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("childCount")]
        public int ChildCount { get; set; }

        [JsonProperty("productCount")]
        public int ProductCount { get; set; }
    }

    /// <summary>
    /// Paging block for Moods, with the same counters as BodyFrame but MoodContent items.
    /// </summary>
    public class MoodBody
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("totalPages")]
        public int TotalPages { get; set; }

        [JsonProperty("totalResults")]
        public int TotalResults { get; set; }

        [JsonProperty("content")]
        public List<MoodContent> Content { get; set; }
    }

    public class Moods
    {
        [JsonProperty("message")]
        public List<object> Message { get; set; }

        [JsonProperty("path")]
        public List<MoodPath> Path { get; set; }

        [JsonProperty("body")]
        public MoodBody Body { get; set; }
    }

    /// <summary>
    /// Like FullPath, plus a logo string.
    /// </summary>
    public class GenrePath
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("permalink")]
        public string Permalink { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("childCount")]
        public int ChildCount { get; set; }

        [JsonProperty("productCount")]
        public int ProductCount { get; set; }

        [JsonProperty("logo")]
        public string Logo { get; set; }
    }

    public class GenreBody
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("totalPages")]
        public int TotalPages { get; set; }

        [JsonProperty("totalResults")]
        public int TotalResults { get; set; }

        [JsonProperty("content")]
        public List<GenreContent> Content { get; set; }
    }

    /// <summary>
    /// Genre response using the same three-key envelope as Countries, with GenrePath and GenreBody.
    /// </summary>
    public class MusicGenre
    {
        [JsonProperty("message")]
        public List<object> Message { get; set; }

        [JsonProperty("path")]
        public List<GenrePath> Path { get; set; }

        [JsonProperty("body")]
        public GenreBody Body { get; set; }
    }

    /// <summary>
    /// Status object whose state is usually read through IsWorking rather than the raw string.
    /// </summary>
    public class Monitoring
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("reason")]
        public Reason Reason { get; set; }

        [JsonProperty("error")]
        public Error Error { get; set; }

        /// <summary>
        /// JsonIgnore keeps this computed value out of serialized output. The comparison ignores
        /// case, so "Working" and "WORKING" both count, and a null Status gives false.
        /// </summary>
        [JsonIgnore]
        public bool IsWorking => string.Equals(Status, "working", StringComparison.OrdinalIgnoreCase);
    }

    public class Reason
    {
        [JsonProperty("@short")]
        public string Short { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("@long")]
        public string Long { get; set; }
    }

    public class Error
    {
        [JsonProperty("@short")]
        public string Short { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("@long")]
        public string Long { get; set; }
    }

    /// <summary>
    /// Link strings for one item; each stays null when its key is missing.
    /// </summary>
    public class Social
    {
        [JsonProperty("dailymotion")]
        public string Dailymotion { get; set; }

        [JsonProperty("facebook")]
        public string Facebook { get; set; }

        [JsonProperty("googleplus")]
        public string GooglePlus { get; set; }

        [JsonProperty("instagram ")]
        public string Instagram { get; set; }

        [JsonProperty("pinterest")]
        public string Pinterest { get; set; }

        [JsonProperty("twitter_account")]
        public string Twitter_Account { get; set; }

        [JsonProperty("website")]
        public string Website { get; set; }

        [JsonProperty("youtube")]
        public string Youtube { get; set; }
    }

    /// <summary>
    /// A tag attached to an item, read with its tagType and searchName keys.
    /// </summary>
    public class Tag
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("permalink")]
        public string Permalink { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("tagType")]
        public string TagType { get; set; }

        [JsonProperty("searchName")]
        public string SearchName { get; set; }
    }

    /// <summary>
    /// Unlike the other envelopes, this one carries no path list, and its body type is the plainly
    /// named Body holding RadioContent items.
    /// </summary>
    public class Radios
    {
        [JsonProperty("message")]
        public List<object> Message { get; set; }

        [JsonProperty("body")]
        public Body Body { get; set; }
    }

    public class Body
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("totalPages")]
        public int TotalPages { get; set; }

        [JsonProperty("totalResults")]
        public int TotalResults { get; set; }

        [JsonProperty("content")]
        public List<RadioContent> Content { get; set; }
    }

    /// <summary>
    /// Same fields as GenrePath, used for Topic responses.
    /// </summary>
    public class TopicPath
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("permalink")]
        public string Permalink { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("childCount")]
        public int ChildCount { get; set; }

        [JsonProperty("productCount")]
        public int ProductCount { get; set; }

        [JsonProperty("logo")]
        public string Logo { get; set; }
    }

    public class TopicBody
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("totalPages")]
        public int TotalPages { get; set; }

        [JsonProperty("totalResults")]
        public int TotalResults { get; set; }

        [JsonProperty("content")]
        public List<TopicContent> Content { get; set; }
    }

    /// <summary>
    /// Topic response using the same message, path and body envelope as Countries.
    /// </summary>
    public class Topic
    {
        [JsonProperty("message")]
        public List<object> Message { get; set; }

        [JsonProperty("path")]
        public List<TopicPath> Path { get; set; }

        [JsonProperty("body")]
        public TopicBody Body { get; set; }
    }
}
