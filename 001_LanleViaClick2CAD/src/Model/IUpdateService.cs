/*
 * The update steps: check whether an update can be installed, download it with progress and
 * cancellation to a path, then start the updater with that path.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.Click2CAD.DataTypes;

namespace LanleVia.Click2CAD.Model
{
    public interface IUpdateService
    {
        string UpdateAddress { get; }

        bool CanInstallUpdate();

        Task<string> DownloadUpdateAsync(IProgress<UpdateDownloadProgressChangedEventArgs> progress, CancellationToken cancellationToken);

        bool StartUpdater(string updatePath);
    }
}
