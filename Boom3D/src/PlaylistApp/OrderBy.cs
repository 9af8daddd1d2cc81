namespace Boom3D.PlaylistApp
{
    /// <summary>
    /// Sort orders of the song lists, in the order of the saved SortPlaylistSelectedIndex.
    /// </summary>
    public enum OrderBy
    {
        Album,
        Title,
        Artist,
        Time,
        AddedTime
    }

    /// <summary>
    /// Why reading a song's file failed, or None.
    /// </summary>
    public enum ExceptionCode
    {
        None,
        FileNotFoundException,
        IOException,
        CorruptFileException,
        Exception
    }
}
