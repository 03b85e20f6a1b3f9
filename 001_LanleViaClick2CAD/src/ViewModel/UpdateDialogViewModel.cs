/*
 * Runs the update dialog. Checking fetches and parses the changelog, setting State to Checking and
 * then to UpdateAvailable, NoUpdate or ChangelogError. Installing downloads the update with
 * progress reporting and starts the updater. When updates can't be installed here, the download
 * command opens the changeset's download URL instead. Each operation takes its own
 * CancellationTokenSource from a shared list, and after its await it checks, disposes and removes
 * that source before touching state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Model;
using LanleVia.UpdateService.Xml;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace LanleVia.Click2CAD.ViewModel
{
   public class UpdateDialogViewModel : ViewModelBase
   {
      /// <summary>
      /// Matched as a substring of the exception message during a changelog check; a match yields
      /// NoUpdate instead of an error.
      /// </summary>
      private const string NotFoundExceptionErrorCode = "404";
      private readonly IApplicationService applicationService;

      private readonly IChangelogService changelogService;

      /// <summary>
      /// Holds one source per operation still in flight. Entries are removed only by
      /// EvaluateCancelTokenSource.
      /// </summary>
      private readonly List<CancellationTokenSource> cancellationTokenSourcesList = new List<CancellationTokenSource>();

      private readonly IUpdateService updateService;

      private bool canInstallUpdate;

      private Changelog changelog;

      private int downloadProgress;

      private string errorMessage;

      private UpdaterState state;

      private string updateVersion;

      public UpdateDialogViewModel(IChangelogService changelogService, IUpdateService updateService, IApplicationService applicationService)
      {
         this.changelogService = changelogService;
         this.updateService = updateService;
         this.applicationService = applicationService;

         // Read once. It decides whether the install path or the download-link path applies.
         CanInstallUpdate = updateService.CanInstallUpdate();

         CheckUpdateCommand = new RelayCommand(CheckUpdateCommandExecute);
         DownloadUpdateCommand = new RelayCommand(DownloadUpdateCommandExecute);
         InstallUpdateCommand = new RelayCommand(InstallUpdateCommandExecute);
         CancelCommand = new RelayCommand(CancelCommandExecute);
      }

      public RelayCommand CancelCommand { get; }

      public RelayCommand CheckUpdateCommand { get; }

      public RelayCommand DownloadUpdateCommand { get; }

      public RelayCommand InstallUpdateCommand { get; }

      public string UpdateAdress => updateService.UpdateAddress;

      public bool CanInstallUpdate
      {
         get => canInstallUpdate;
         set => Set(ref canInstallUpdate, value);
      }

      public Changelog Changelog
      {
         get => changelog;
         set => Set(ref changelog, value);
      }

      public int DownloadProgress
      {
         get => downloadProgress;
         set => Set(ref downloadProgress, value);
      }

      public string ErrorMessage
      {
         get => errorMessage;
         set => Set(ref errorMessage, value);
      }

      public UpdaterState State
      {
         get => state;
         set => Set(ref state, value);
      }

      public string UpdateVersion
      {
         get => updateVersion;
         set => Set(ref updateVersion, value);
      }

      private void CancelCommandExecute()
      {
         // Only signals the sources. They stay in the list until their operations resume and
         // remove them.
         foreach (CancellationTokenSource item in cancellationTokenSourcesList)
         {
            item.Cancel();
         }
      }

      private void CheckingState()
      {
         State = UpdaterState.Checking;
      }

      private async void CheckUpdateCommandExecute()
      {
         CheckingState();
         Changelog = null;
         UpdateVersion = null;
         // Cleared first so that a previous run's result or error isn't shown during the new
         // check.
         ErrorMessage = string.Empty;

         CancellationTokenSource cancellationTokenSource = IssueCancelTokenSource();

         try
         {
            // No token is passed, so cancelling doesn't stop the request. The result is dropped
            // once it arrives, and State stays Checking.
            string changelogText = await changelogService.GetChangelogAsync();
            if (EvaluateCancelTokenSource(cancellationTokenSource))
            {
               return;
            }

            Changelog = ChangelogParser.FromText(changelogText);
            // Taken from the product_latestversion meta entry. It stays null when the changelog or
            // that entry is missing.
            UpdateVersion = Changelog?.Metaset.FirstOrDefault(t => t.Name == ChangelogMetaName.product_latestversion)?.Value;
         }
         catch (Exception exception)
         {
            if (EvaluateCancelTokenSource(cancellationTokenSource))
            {
               return;
            }

            if (exception.Message.Contains(NotFoundExceptionErrorCode))
            {
               NoUpdateState();
               return;
            }

            // Any failure without "404" in its message shows the full exception text as a
            // ChangelogError.
            ErrorState(exception.ToString(), true);
            return;
         }

         // A null parse result counts as no update. Otherwise UpdateAvailable is set even if no
         // version entry was found.
         if (Changelog == null)
         {
            NoUpdateState();
            return;
         }

         UpdateAvailableState();
      }

      private void DownloadingState()
      {
         State = UpdaterState.Downloading;
      }

      private void DownloadUpdateCommandExecute()
      {
         // When the application can install updates itself, InstallUpdateCommand handles them
         // instead.
         if (CanInstallUpdate)
         {
            return;
         }

         // Only the first changeset in the changelog's data is consulted. Without a download_url
         // entry nothing is opened.
         string startAddress = Changelog.Data.First().Metaset.FirstOrDefault(t => t.Name == ChangesetMetaName.download_url)?.Value;

         if (string.IsNullOrEmpty(startAddress))
         {
            return;
         }

         applicationService.OpenUrl(startAddress);
      }

      private void ErrorState(string message, bool changelogError)
      {
         ErrorMessage = message;
         State = changelogError ? UpdaterState.ChangelogError : UpdaterState.Error;
      }

      /// <summary>
      /// Captures the cancel flag, then disposes the source and drops it from the list so the
      /// cancel command no longer reaches it.
      /// </summary>
      private bool EvaluateCancelTokenSource(CancellationTokenSource cancellationTokenSource)
      {
         bool isCanceled = cancellationTokenSource.IsCancellationRequested;
         cancellationTokenSource.Dispose();
         cancellationTokenSourcesList.Remove(cancellationTokenSource);
         return isCanceled;
      }

      private async void InstallUpdateCommandExecute()
      {
         if (!CanInstallUpdate)
         {
            return;
         }

         DownloadingState();

         // Progress<T> posts each report to the synchronization context captured here, so
         // DownloadProgress is updated on the thread that started the install.
         Progress<UpdateDownloadProgressChangedEventArgs> progress = new Progress<UpdateDownloadProgressChangedEventArgs>(UpdateService_DownloadProgressChanged);
         CancellationTokenSource cancellationTokenSource = IssueCancelTokenSource();

         try
         {
            string updatePath = await updateService.DownloadUpdateAsync(progress, cancellationTokenSource.Token);
            if (EvaluateCancelTokenSource(cancellationTokenSource))
            {
               return;
            }

            // Skipped when cancel was signalled during the download, even if the download itself
            // completed.
            updateService.StartUpdater(updatePath);
         }
         catch (Exception exception)
         {
            // Any failure here ends in Error, not ChangelogError, with the full exception text.
            EvaluateCancelTokenSource(cancellationTokenSource);
            ErrorState(exception.ToString(), false);
         }
      }

      private CancellationTokenSource IssueCancelTokenSource()
      {
         CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
         cancellationTokenSourcesList.Add(cancellationTokenSource);
         return cancellationTokenSource;
      }

      private void NoUpdateState()
      {
         State = UpdaterState.NoUpdate;
      }

      private void UpdateAvailableState()
      {
         State = UpdaterState.UpdateAvailable;
      }

      private void UpdateService_DownloadProgressChanged(UpdateDownloadProgressChangedEventArgs e)
      {
         DownloadProgress = e.Progress;
      }
   }
}
