// Stand-in for the Windows Installer host's API that the custom actions call (Session.Log,
// CustomActionAttribute, ActionResult). The host, msiexec, is not rebuilt: whoever plays its part
// creates the Session and says where its log goes.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult
    {
        Success,
        Failure
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    public class Session
    {
        private readonly Action<string> log;

        public Session(Action<string> log)
        {
            this.log = log;
        }

        public void Log(string msg)
        {
            this.log(msg);
        }
    }
}
