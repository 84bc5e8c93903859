/*
 * Runs as a Windows Installer custom action. It takes the SSO URL passed in CustomActionData and
 * rejects it unless it is an absolute http or https address, then writes the settings file with
 * both flags turned on.
 */
using Microsoft.Deployment.WindowsInstaller;

using System;

namespace ElvaRia.Desktop.InstallerActions
{
    public class CustomActions
    {
        private const String PARA_SSO_URL = "UniqueSsoUrl";

        [CustomAction]
        public static ActionResult CreateUniqueSsoAccess(Session session)
        {
            // A null session makes this whole expression null, so the next check returns
            // NotExecuted instead of throwing.
            var ssoUrl = session?.CustomActionData[PARA_SSO_URL];
            if (String.IsNullOrEmpty(ssoUrl))
            {
                return ActionResult.NotExecuted;
            }

            using (var uniqueConfigMgr = new UniqueConfigurationManager())
            {
                if (!uniqueConfigMgr.IsValidSsoUrl(ssoUrl))
                {
                    return ActionResult.Failure;
                }

                var uniqueAccessPointEnabled = true;
                var ssoUrlEnabled = true;

                uniqueConfigMgr.CreateNewUniqueAccessConfiguration(uniqueAccessPointEnabled, ssoUrlEnabled, ssoUrl);

                return ActionResult.Success;
            }
        }
    }
}
