namespace Boom3D
{
    /// <summary>
    /// Who asked BoomPlayer to load a song. Only a Manual load checks that the file still exists
    /// and reports a missing one.
    /// </summary>
    public enum LoadSongFuncCallType
    {
        Automatic,
        Manual
    }
}
