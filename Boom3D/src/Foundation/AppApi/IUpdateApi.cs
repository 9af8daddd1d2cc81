using System.Threading.Tasks;
using Refit;

namespace Foundation.AppApi
{
    /// <summary>
    /// The update service: compares the version sent with the latest one.
    /// </summary>
    public interface IUpdateApi
    {
        [Post("/app/update")]
        Task<ApiResponse<UpdateResponse>> CheckUpdateAsync([Body] UpdateArgs args);
    }

    /// <summary>
    /// The launch and install tracking service.
    /// </summary>
    public interface ITrackingApi
    {
        [Post("/app/track/launch")]
        Task<ApiResponse<TrackLaunchResponse>> TrackLaunchAsync([Body] TrackLaunchArgs args);

        [Post("/app/track/install")]
        Task<ApiResponse<TrackInstallResponse>> TrackInstallAsync([Body] TrackInstallArgs args);
    }

    /// <summary>
    /// The remote config service: the app's tunable values for a country.
    /// </summary>
    public interface IRemoteConfigApi
    {
        [Get("/app/config")]
        Task<ApiResponse<RemoteConfigProperties>> GetConfigAsync(string country);
    }
}
