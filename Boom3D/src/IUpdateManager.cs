/*
 * Separates checking for an update from downloading it. Both return Result<UpdateResponse>, and
 * the download also reports progress and completion through events.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using Foundation.AppApi;
using Foundation.Common;

namespace Boom3D
{
    public interface IUpdateChecker
    {
        Task<Result<UpdateResponse>> Check();
    }

    public interface IUpdateManager
    {
        Task<Result<UpdateResponse>> Download();

        event EventHandler<AsyncCompletedEventArgs> DownloadCompleted;

        event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
    }
}
