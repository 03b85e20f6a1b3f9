using System;
using Microsoft.Deployment.WindowsInstaller;

namespace WixInstaller.CustomActions.Example
{
    /// <summary>
    /// Plays msiexec's part: creates a session that logs to the console, runs the custom action
    /// its argument names (AfterInstall or AfterUninstall) and prints the result.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var session = new Session(Console.WriteLine);
            var action = args.Length > 0 ? args[0] : null;
            ActionResult result;
            if (action == nameof(CustomActions.AfterInstall))
                result = CustomActions.AfterInstall(session);
            else if (action == nameof(CustomActions.AfterUninstall))
                result = CustomActions.AfterUninstall(session);
            else
            {
                Console.Error.WriteLine("Usage: WixInstaller.CustomActions.Example.exe AfterInstall|AfterUninstall");
                return 2;
            }

            Console.WriteLine("ActionResult: " + result);
            return result == ActionResult.Success ? 0 : 1;
        }
    }
}
