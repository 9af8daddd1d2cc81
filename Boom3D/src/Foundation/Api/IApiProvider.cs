using Foundation.AppApi;

namespace Foundation.Api
{
    /// <summary>
    /// Gives the clients of the update and tracking services.
    /// </summary>
    public interface IApiProvider
    {
        IUpdateApi GetUpdateApi();

        ITrackingApi GetTrackingApi();
    }

    /// <summary>
    /// Gives the client of the remote config service.
    /// </summary>
    public interface IAppApiProvider
    {
        IRemoteConfigApi GetRemoteConfigApi();
    }
}
