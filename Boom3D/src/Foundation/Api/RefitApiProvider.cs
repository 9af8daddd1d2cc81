using System;
using System.Net.Http;
using Foundation.AppApi;
using Refit;
using Unity;

namespace Foundation.Api
{
    /// <summary>
    /// Refit clients of the vendor's app services, sharing one HttpClient. The service address is
    /// DefaultBaseAddress unless the creator passes another one.
    /// </summary>
    public class RefitApiProvider : IApiProvider, IAppApiProvider
    {
        public static string DefaultBaseAddress => Boom3D.Constants.BaseTracking + "/";

        private static readonly RefitSettings _refitSettings = new RefitSettings(new NewtonsoftJsonContentSerializer());
        private readonly HttpClient _httpClient;

        [InjectionConstructor]
        public RefitApiProvider() : this(new Uri(DefaultBaseAddress))
        {
        }

        public RefitApiProvider(Uri baseAddress)
        {
            _httpClient = new HttpClient { BaseAddress = baseAddress };
        }

        public IUpdateApi GetUpdateApi() => RestService.For<IUpdateApi>(_httpClient, _refitSettings);

        public ITrackingApi GetTrackingApi() => RestService.For<ITrackingApi>(_httpClient, _refitSettings);

        public IRemoteConfigApi GetRemoteConfigApi() => RestService.For<IRemoteConfigApi>(_httpClient, _refitSettings);
    }

    /// <summary>
    /// The provider MainModule binds to IAppApiProvider: the same services at the same address.
    /// </summary>
    public class AppApiProvider : RefitApiProvider
    {
        [InjectionConstructor]
        public AppApiProvider()
        {
        }

        public AppApiProvider(Uri baseAddress) : base(baseAddress)
        {
        }
    }
}
