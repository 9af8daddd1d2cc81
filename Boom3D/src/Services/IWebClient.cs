using System.Collections.Generic;
using System.Threading.Tasks;

namespace Boom3D
{
    /// <summary>
    /// JSON requests to the vendor's web services (implemented by Services.AppWebClient).
    /// </summary>
    public interface IWebClient
    {
        Task<T> GetAsync<T>(IDictionary<string, object> param, string url);

        Task<T> PostAsync<T>(IDictionary<string, object> param, string url);

        Task<T> PostAsync2<T>(IDictionary<string, object> param, string url);
    }
}
