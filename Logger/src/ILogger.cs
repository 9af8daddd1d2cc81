/*
 * Declares an asynchronous contract for creating and disposing a logger.
 */
using System.Threading.Tasks;

namespace Logger
{
    public interface ILogger
    {
        /// <summary>
        /// JalnoZa Analytics.CreateAsync returns this task and ignores its name.
        /// </summary>
        Task CreateLogger();
        Task DisposeLogger();
    }
}
