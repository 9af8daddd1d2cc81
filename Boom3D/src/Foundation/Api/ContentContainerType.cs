namespace Foundation.Api
{
    /// <summary>
    /// The kind of media an offer shows (the offer's "content_type").
    /// </summary>
    public enum ContentContainerType
    {
        Image,
        Video
    }
}
