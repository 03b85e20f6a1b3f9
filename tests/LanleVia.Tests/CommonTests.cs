/*
 * Checks the Common library's rules that other projects depend on. It covers the command line
 * without the program path and case-insensitive flags. It covers localization with formatting,
 * fallback to the default language and null for an unknown key. It covers installed-software
 * detection through Uninstall keys in the 64- and 32-bit registry views. It covers ClearDirectory,
 * which empties a folder and lets errors out only when safe is false. Private subclasses expose
 * the protected ClearDirectory, make file deletion throw, and add a French provider that knows one
 * key.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using LanleVia.Click2CAD;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.Localization.Xml;
using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Settings.Providers;
using Microsoft.Win32;
using SystemWrapper.IO;
using Xunit;

namespace LanleVia.Tests
{
    /// <summary>
    /// The rules of the Common library that the launcher, the installer actions and Click2CAD rest on.
    /// </summary>
    [Collection("Registry")]
    public class CommonTests
    {
        [Fact]
        public void CommandLineHoldsTheArgumentsWithoutProgramAndFlagsIgnoreCase()
        {
            // Needs the test runner to have passed at least one argument, since args[1] is read.
            var args = Environment.GetCommandLineArgs();
            var service = new CommandLineService();

            Assert.DoesNotContain(args[0], service.CommandLine);
            Assert.StartsWith(args[1], service.CommandLine);
            Assert.True(service.ContainsFlag(args[1].ToUpperInvariant()));
            // An extra character makes it a different argument, so ContainsFlag compares whole
            // arguments, not prefixes.
            Assert.False(service.ContainsFlag(args[1] + "x"));
        }

        [Fact]
        public void LocalizeFormatsFallsBackToDefaultLanguageAndGivesNullForMissingKey()
        {
            var providers = new XmlLocalizationProviderFactory().GetLocalizationProviders().ToArray();
            var german = CultureInfo.GetCultureInfo("de");
            // PartialProvider adds French with a single key, so other French lookups must fall
            // back to the default language.
            LocalizationManager.SetLocalizationProviders(providers.Concat(new[] { new PartialProvider() }).ToArray());
            var manager = LocalizationManager.Current;

            Assert.Equal(CultureInfo.GetCultureInfo("en"), manager.DefaultLanguage);
            Assert.True(manager.IsSupported(german));
            // German is supported but Austrian German is not, so IsSupported wants the exact
            // culture and does not accept a child of a supported one.
            Assert.False(manager.IsSupported(CultureInfo.GetCultureInfo("de-AT")));

            manager.CurrentLanguage = german;
            Assert.Equal("Die Datei http://host/a.exe ist nicht signiert.", manager.Localize("DownloadErrorDialog_ArtifactNotSignedMessage", "http://host/a.exe"));

            manager.CurrentLanguage = CultureInfo.GetCultureInfo("fr");
            // A key that PartialProvider lacks gives the English text, the one key it knows gives
            // its French text, and a key no provider holds gives null.
            Assert.Equal("Test failed", manager.Localize("ProxySettingsView_TestFailed"));
            Assert.Equal("Test réussi", manager.Localize("ProxySettingsView_TestSuccessful"));
            Assert.Null(manager.Localize("No_Such_Key"));

            // LocalizationManager is shared by the process, so its providers are put back; this
            // step is skipped if an assertion above fails.
            LocalizationManager.SetLocalizationProviders(providers);
        }

        [Fact]
        public void SoftwareIsInstalledWhenItsUninstallKeyExistsInEitherView()
        {
            var productCode = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
            var keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode;
            // A product code made from a new GUID cannot be installed yet.
            Assert.False(InstallationUtils.IsSoftwareInstalled(productCode));

            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                {
                    // The key exists in only one view at a time, so each pass proves that view
                    // alone is enough. Writing under HKEY_LOCAL_MACHINE needs administrator
                    // rights.
                    localMachine.CreateSubKey(keyPath).Dispose();
                    Assert.True(InstallationUtils.IsSoftwareInstalled(productCode));
                    localMachine.DeleteSubKey(keyPath);
                }
            }
        }

        [Fact]
        public void ClearDirectoryEmptiesTheFolderAndOnlySafeSwallowsErrors()
        {
            var folder = Path.Combine(Path.GetTempPath(), "clear-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "b");

            // With working deletion, the files and the subfolder go while the folder itself stays.
            new DataService(new DirectoryWrap(), new FileWrap()).Clear(folder, false);
            Assert.True(Directory.Exists(folder));
            Assert.Empty(Directory.GetFileSystemEntries(folder));

            File.WriteAllText(Path.Combine(folder, "c.txt"), "c");
            var failing = new DataService(new DirectoryWrap(), new FailingFileWrap());
            // Every file deletion now throws: safe true swallows the error, while safe false lets
            // the IOException out.
            failing.Clear(folder, true);
            Assert.Throws<IOException>(() => failing.Clear(folder, false));
            Directory.Delete(folder, true);
        }

        private class DataService : CommonDataService
        {
            public DataService(IDirectoryWrap directoryWrap, IFileWrap fileWrap) : base(directoryWrap, fileWrap)
            {
            }

            public void Clear(string path, bool safe) => this.ClearDirectory(path, safe);
        }

        private class FailingFileWrap : FileWrap, IFileWrap
        {
            /// <summary>
            /// Re-implements only Delete through the interface, so Exists and Copy still come from
            /// FileWrap.
            /// </summary>
            void IFileWrap.Delete(string path) => throw new IOException("locked");
        }

        private class PartialProvider : ILocalizationProvider
        {
            public CultureInfo Culture => CultureInfo.GetCultureInfo("fr");

            public bool IsDefault => false;

            public string GetText(string key) => key == "ProxySettingsView_TestSuccessful" ? "Test réussi" : null;
        }
    }
}
