/*
 * Builds a per-machine settings file from an embedded XML template and checks SSO URLs before they
 * go into it. CreateNewUniqueAccessConfiguration fills three placeholder tokens in the template,
 * two with lowercase booleans and one with the escaped URL. It then overwrites settings.unique.xml
 * under Program Files. Callers run IsValidSsoUrl first, because the writer does no URL checking of
 * its own.
 */
using System;
using static System.Environment;
using System.IO;
using ElvaRia.Desktop.InstallerActions.Properties;

namespace ElvaRia.Desktop.InstallerActions
{
    internal class UniqueConfigurationManager : IDisposable
    {
        private const String SETTING_DIR_NAME = @"ElvaRia\ElvaRia.Desktop\";
        private const String UNIQUE_ACCESS_SETTING_FILE_NAME = "settings.unique.xml";
        private const String UNIQUE_ACCESS_POINT_ENABLED_PLACEHOLDER = "{76D7E339-2ADC-4B0B-A502-77F3071222D6}";
        private const String SSO_URL_PLACEHOLDER = "{6CFB8208-B677-4670-8734-52791EAAB4BF}";
        private const String SSO_URL_ENABLED_PLACEHOLDER = "{68262A44-7D50-49AB-94DC-11C9283C174C}";

        private bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        ~UniqueConfigurationManager()
        {
            Dispose(false);
        }
        
        public void CreateNewUniqueAccessConfiguration(bool uniqueAccessPointEnabled, bool ssoUrlEnabled, string ssoUrl)
        {
            var programFilesDir = GetFolderPath(SpecialFolder.ProgramFiles);
            // SETTING_DIR_NAME is relative, so it is appended to the Program Files path. For
            // example, C:\Program Files becomes C:\Program Files\ElvaRia\ElvaRia.Desktop\.
            var settingsDir = Path.Combine(programFilesDir, SETTING_DIR_NAME);
            if (!Directory.Exists(settingsDir))
            {
                Directory.CreateDirectory(settingsDir);
            }

            var uniqueAccessSettingsFile = Path.Combine(settingsDir, UNIQUE_ACCESS_SETTING_FILE_NAME);

            var document = Resources.settings_unique;
            // bool.ToString() yields "True" or "False"; ToLower turns these into the lowercase
            // spelling XML booleans use.
            document = document.Replace(UNIQUE_ACCESS_POINT_ENABLED_PLACEHOLDER, uniqueAccessPointEnabled.ToString().ToLower());
            document = document.Replace(SSO_URL_ENABLED_PLACEHOLDER, ssoUrlEnabled.ToString().ToLower());
            // SecurityElement.Escape turns &, <, >, quotes and apostrophes into entities. For
            // example, ?a=1&b=2 is written as ?a=1&amp;b=2, so the XML stays well-formed.
            document = document.Replace(SSO_URL_PLACEHOLDER, System.Security.SecurityElement.Escape(ssoUrl));

            // FileMode.Create truncates an existing file, so each run replaces earlier settings.
            using (FileStream fileStream = new FileStream(uniqueAccessSettingsFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                using (StreamWriter sw = new StreamWriter(fileStream))
                { 
                    sw.Write(document);
                }
            }
        }

        public bool IsValidSsoUrl(string ssoUrl)
        {
            if (String.IsNullOrEmpty(ssoUrl))
            {
                return false;
            }

            Uri uriResult;
            bool result = Uri.TryCreate(ssoUrl, UriKind.Absolute, out uriResult);
            if (!result)
            {
                return false;
            }

            // Only http and https pass. An absolute ftp or file URI parses but still returns
            // false.
            if (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps)
            {
                return true;
            }

            return false;
        }
    }
}
