// Stand-in for msiexec, the Windows Installer host, which is not on this machine: it does msiexec's
// part in running the deferred custom action CreateUniqueSsoAccess and no more. The engine's
// properties come from the environment through libmsi.so (msi.c beside this file).
using System;
using ElvaRia.Desktop.InstallerActions;
using Microsoft.Deployment.WindowsInstaller;

namespace WindowsInstallerHost
{
    public static class Program
    {
        /// <summary>
        /// The handle of the stand-in's only session.
        /// </summary>
        public const int SESSION_HANDLE = 1;

        /// <summary>
        /// Usage: WindowsInstallerHost.exe "UniqueSsoUrl=https://example.org/sso"
        /// </summary>
        public static int Main(string[] args)
        {
            ActionResult result = RunCreateUniqueSsoAccess(string.Join(";", args));
            Console.WriteLine(result);
            return result == ActionResult.Failure ? 1 : 0;
        }

        /// <summary>
        /// Sets CustomActionData as msiexec does for a deferred action and runs the action.
        /// </summary>
        public static ActionResult RunCreateUniqueSsoAccess(string customActionData)
        {
            Environment.SetEnvironmentVariable("CustomActionData", customActionData);
            using (Session session = Session.FromHandle(new IntPtr(SESSION_HANDLE), false))
            {
                return CustomActions.CreateUniqueSsoAccess(session);
            }
        }
    }
}
