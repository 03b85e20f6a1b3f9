using System;
using System.IO;

namespace LanleVia.Tests
{
    /// <summary>
    /// Points the test process's home and XDG folders at a temporary folder, so no test touches
    /// the real user's data.
    /// </summary>
    internal static class TestEnvironment
    {
        private static readonly Lazy<string> Home = new Lazy<string>(() =>
        {
            var home = Path.Combine(Path.GetTempPath(), "lanlevia-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, ".local", "share"));
            return home;
        });

        public static string Isolate() => Home.Value;
    }
}
