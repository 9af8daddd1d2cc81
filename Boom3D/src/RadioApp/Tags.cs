/*
 * Keeps the tag list as one constant JSON object whose single tags array becomes the catalogue's
 * Tag entries, so the offered tags change only with the build.
 */
namespace Boom3D.RadioApp
{
    /// <summary>
    /// The tags offered on the tags page, as the catalogue's Tag entries. searchName, with its dots
    /// shown as slashes, is what RadioService.GetTagRadios is asked for.
    /// </summary>
    public static class Tags
    {
        /// <summary>
        /// A verbatim string, so each doubled quote is one quote in the JSON. There are nine
        /// entries, each of type tag. tagType groups them as genre, era or topic, name is the label
        /// shown, and permalink equals searchName in every entry. For example, Talk/News is the
        /// only entry whose searchName, talk.news, holds a dot.
        /// </summary>
        public const string TagsContainer = @"{ ""tags"": [
            { ""type"": ""tag"", ""permalink"": ""rock"", ""name"": ""Rock"", ""tagType"": ""genre"", ""searchName"": ""rock"" },
            { ""type"": ""tag"", ""permalink"": ""jazz"", ""name"": ""Jazz"", ""tagType"": ""genre"", ""searchName"": ""jazz"" },
            { ""type"": ""tag"", ""permalink"": ""pop"", ""name"": ""Pop"", ""tagType"": ""genre"", ""searchName"": ""pop"" },
            { ""type"": ""tag"", ""permalink"": ""classical"", ""name"": ""Classical"", ""tagType"": ""genre"", ""searchName"": ""classical"" },
            { ""type"": ""tag"", ""permalink"": ""electronic"", ""name"": ""Electronic"", ""tagType"": ""genre"", ""searchName"": ""electronic"" },
            { ""type"": ""tag"", ""permalink"": ""hiphop"", ""name"": ""Hip Hop"", ""tagType"": ""genre"", ""searchName"": ""hiphop"" },
            { ""type"": ""tag"", ""permalink"": ""folk"", ""name"": ""Folk"", ""tagType"": ""genre"", ""searchName"": ""folk"" },
            { ""type"": ""tag"", ""permalink"": ""80s"", ""name"": ""80s"", ""tagType"": ""era"", ""searchName"": ""80s"" },
            { ""type"": ""tag"", ""permalink"": ""talk.news"", ""name"": ""Talk/News"", ""tagType"": ""topic"", ""searchName"": ""talk.news"" }
        ] }";
    }
}
